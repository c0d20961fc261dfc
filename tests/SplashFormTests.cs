using System;
using System.Runtime.Serialization;
using SmallCorpManage;
using Xunit;

public class SplashFormTests
{
    // VersionCheck uses no state, so the form is made without its constructor's update check.
    private static readonly SplashForm Form = (SplashForm)FormatterServices.GetUninitializedObject(typeof(SplashForm));

    [Fact]
    public void VersionCheck_is_true_only_for_a_newer_server_version()
    {
        Assert.True(Form.VersionCheck("1.4.25.1332", "1.4.25.1333"));
        Assert.False(Form.VersionCheck("1.4.25.1332", "1.4.25.1332"));
        Assert.False(Form.VersionCheck("1.4.25.1332", "1.4.25.1331"));
        // Each part counts as a number of its own, however many digits the parts have.
        Assert.True(Form.VersionCheck("1.0.10.0", "1.1.0.0"));
        Assert.True(Form.VersionCheck("1.0.0.0", "1.1"));
        Assert.True(Form.VersionCheck("1.0.0.0", "2026.12.18.1200"));
    }

    [Fact]
    public void VersionCheck_throws_on_a_version_that_is_not_dotted_digits()
    {
        Exception e = Assert.ThrowsAny<Exception>(() => Form.VersionCheck("1.0.0.0", "1.0.0.a"));
        Assert.Equal("检测版本格式不正确", e.Message);
    }
}
