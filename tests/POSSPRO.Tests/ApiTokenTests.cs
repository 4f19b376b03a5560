using System.Text;
using POSSPRO_ENCRYPT;
using Xunit;

namespace POSSPRO.Tests
{
    /// <summary>
    /// The MD5-crypt that makes the token every request to the online ERP carries.
    /// </summary>
    public class ApiTokenTests
    {
        private static string Crypt(string key, string salt)
        {
            return CryptImpl.CryptMd5(new ArrayPointer<byte>(Encoding.UTF8.GetBytes(key + '\0')), new ArrayPointer<byte>(Encoding.UTF8.GetBytes(salt + '\0')));
        }

        [Fact]
        public void TokenIsTheMd5CryptOfTheKeyWithTheSalt()
        {
            // Values from `openssl passwd -1 -salt saltsalt password` and `-salt ab`.
            Assert.Equal("$1$saltsalt$qjXMvbEw8oaL.CzflDtaK/", Crypt("password", "saltsalt"));
            Assert.Equal("$1$ab$WbVMU83B/4wmluR5xvtqF1", Crypt("a much longer password here 1234567890", "ab"));
        }

        [Fact]
        public void SaltIsCutAtItsPrefixDollarAndEightCharacters()
        {
            Assert.Equal(Crypt("password", "saltsalt"), Crypt("password", "$1$saltsalt$ignored"));
            Assert.Equal(Crypt("password", "saltsalt"), Crypt("password", "saltsaltLONGER"));
        }
    }
}
