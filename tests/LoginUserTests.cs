/*
 * Checks LoginUser and CommonTools without a server: how rights strings answer CheckRight and
 * ToString, that a user's JSON omits the password and reads back, and how CreatePath handles
 * nested, existing and blocked paths.
 */
using System.IO;
using Xunit;

namespace BELROREL.DICOMSDK.Login.Tests
{
    public class LoginUserTests
    {
        [Fact]
        public void CheckRightReadsBinaryAndHexRights()
        {
            // Rights "10000001" give both User and Administrator, and ToString lists them after
            // the name in parentheses.
            LoginUser user = new LoginUser { UserName = "Administrator", UserRight = "10000001" };
            Assert.True(user.CheckRight(UserRightEnum.Administrator));
            Assert.True(user.CheckRight(UserRightEnum.User));
            Assert.Equal("Administrator(User|Administrator)", user.ToString());

            // "1" gives only User, while "80" below must still give Administrator.
            user.UserRight = "1";
            Assert.True(user.CheckRight(UserRightEnum.User));
            Assert.False(user.CheckRight(UserRightEnum.Administrator));
            user.UserRight = "80";
            Assert.True(user.CheckRight(UserRightEnum.Administrator));

            // Empty rights give no right at all, and ToString then drops the parentheses.
            user.UserRight = "";
            Assert.False(user.CheckRight(UserRightEnum.User));
            Assert.Equal("Administrator", user.ToString());
        }

        [Fact]
        public void JsonStringReadsBackAsUserList()
        {
            LoginUser user = new LoginUser { UserID = "0001", UserName = "Administrator", UserRight = "10000001" };
            string json = user.ToJosnString();
            Assert.DoesNotContain("Password", json);

            // ToUserList takes a JSON array, so the single object is wrapped in brackets.
            LoginUser read = Assert.Single(LoginUser.ToUserList("[" + json + "]"));
            Assert.Equal("0001", read.UserID);
            Assert.Equal("Administrator", read.UserName);
            Assert.Equal("10000001", read.UserRight);
            Assert.Null(read.Password);
        }

        [Fact]
        public void CreatePathMakesNestedFoldersOrFails()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string nested = Path.Combine(root, "a", "b");
            try
            {
                Assert.True(CommonTools.CreatePath(nested));
                Assert.True(Directory.Exists(nested));
                Assert.True(CommonTools.CreatePath(nested));

                string file = Path.Combine(root, "file");
                File.WriteAllText(file, "");
                // A path below an ordinary file must make CreatePath return false, not throw.
                Assert.False(CommonTools.CreatePath(Path.Combine(file, "sub")));
            }
            finally
            {
                // Runs even when an assertion fails, removing the random root and everything below
                // it.
                Directory.Delete(root, true);
            }
        }
    }
}
