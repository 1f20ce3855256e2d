/*
 * Checks getMd5Hash against the known MD5 of "abc", written in lower-case hex.
 */
using NorriVo;
using Xunit;

namespace NorlaLia.Tests
{
    public class MyMD5Tests
    {
        [Fact]
        public void GetMd5Hash_IsTheLowerCaseHexDigest()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MyMD5.getMd5Hash("abc"));
        }
    }
}
