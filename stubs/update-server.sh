#!/bin/sh
# Starts the stand-in update server (nginx, stubs/nginx.conf) in the foreground. It serves a
# version file whose NewVersion is newer than the client's 1.0.0.0, and a generated package of
# <Size> bytes, made once in $DIR so that a resumed download meets the same bytes.
DIR=${DIR:-/tmp/smallcorp-update}
SIZE=8388608
mkdir -p "$DIR/www/download/1" "$DIR/tmp"
[ -f "$DIR/www/download/1/SmSetup.msi" ] || head -c $SIZE /dev/urandom > "$DIR/www/download/1/SmSetup.msi"
cat > "$DIR/www/version.xml" <<XML
<Software>
  <Item>
    <Name>SmSetup</Name>
    <Size>$SIZE</Size>
    <Address>http://127.0.0.1:8089/download/</Address>
    <NewVersion>1.0.0.1</NewVersion>
  </Item>
</Software>
XML
exec nginx -p "$DIR" -c "$(cd "$(dirname "$0")" && pwd)/nginx.conf" -g 'daemon off;'
