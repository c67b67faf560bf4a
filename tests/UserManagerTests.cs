/*
 * Runs UserManager against LoginServer.dll, which a class fixture starts on a free loopback port,
 * so every test of the class shares one server and its records. The tests add, update, find and
 * delete users and groups, read passwords, reset to defaults, and check refusals, including a
 * manager aimed at a port with no server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace BELROREL.DICOMSDK.Login.Tests
{
    // Starts the stand-in login server on a free loopback port for the tests of a class, and stops it after them.
    public class LoginServerFixture : IDisposable
    {
        public readonly UserManager Manager;
        private readonly Process _server;

        public LoginServerFixture()
        {
            // The server process takes this port as its first argument in place of its default
            // command port.
            string port = FreePort();
            Manager = new UserManager("127.0.0.1", port);
            string dll = Path.Combine(AppContext.BaseDirectory, "LoginServer.dll");
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {port}") { RedirectStandardOutput = true });
            // Polls Echo up to 100 times, 100 ms apart, giving the server about ten seconds to
            // start listening; the loop ends after that even if no answer came.
            for (int i = 0; i < 100 && !Manager.Echo(); i++)
                Thread.Sleep(100);
        }

        public static string FreePort()
        {
            // Port 0 lets the system pick an unused port, and the listener is stopped at once so
            // the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        public void Dispose()
        {
            // The server accepts clients in an endless loop, so it has to be killed; waiting for
            // exit keeps it from outliving the fixture.
            _server.Kill();
            _server.WaitForExit();
        }
    }

    public class UserManagerTests : IClassFixture<LoginServerFixture>
    {
        private readonly UserManager _manager;

        public UserManagerTests(LoginServerFixture fixture)
        {
            _manager = fixture.Manager;
        }

        [Fact]
        public void UsersAreAddedUpdatedFoundAndDeleted()
        {
            Assert.True(_manager.AddUser(new LoginUser { UserID = "u1", UserName = "one", Password = "p1", UserRight = "10000001" }));
            Assert.True(_manager.AddUser(new LoginUser { UserID = "u2", UserName = "two", Password = "p2", UserRight = "1" }));
            Assert.True(_manager.AddUser(new LoginUser { UserID = "u3", UserName = "three" }));
            // The update sends only UserID and UserName, and the find below shows UserRight stays
            // "1", so fields left out keep their values.
            Assert.True(_manager.UpdateUser(new LoginUser { UserID = "u2", UserName = "second" }));

            LoginUser two = Assert.Single(_manager.FindUser(new LoginUser { UserID = "u2" }));
            Assert.Equal("second", two.UserName);
            Assert.Equal("1", two.UserRight);
            Assert.Null(two.Password);

            // The rights query "10000000" must find u1, whose rights are "10000001", so rights are
            // not matched as whole equal strings.
            var admins = _manager.FindUser(new LoginUser { UserRight = "10000000" }).Select(u => u.UserID);
            Assert.Contains("u1", admins);
            Assert.DoesNotContain("u2", admins);
            Assert.DoesNotContain("u3", admins);

            // DeleteUser takes either a LoginUser or a bare UserID.
            Assert.True(_manager.DeleteUser(two));
            Assert.True(_manager.DeleteUser("u1"));
            Assert.True(_manager.DeleteUser("u3"));
            Assert.Empty(_manager.FindUser(new LoginUser { UserName = "one" }));
            Assert.Empty(_manager.FindUser(new LoginUser { UserName = "second" }));
        }

        [Fact]
        public void PasswordIsReadByUserIDOrByUser()
        {
            Assert.True(_manager.AddUser(new LoginUser { UserID = "p1", Password = "secret", UserRight = "1" }));
            string password = "";
            Assert.True(_manager.GetPassword("p1", ref password));
            Assert.Equal("secret", password);

            LoginUser user = new LoginUser { UserID = "p1" };
            // This overload writes the password into the given user and returns true.
            Assert.True(_manager.GetPassword(user));
            Assert.Equal("secret", user.Password);
            Assert.False(_manager.GetPassword("absent", ref password));
        }

        [Fact]
        public void GroupsAreAddedUpdatedFoundAndDeleted()
        {
            Assert.True(_manager.AddGroup(new UserGroup { GroupID = "g1", GroupName = "one" }));
            Assert.True(_manager.UpdateGroup(new UserGroup { GroupID = "g1", GroupName = "first", GroupDescription = "d" }));

            UserGroup group = Assert.Single(_manager.FindGroup(new UserGroup { GroupName = "first" }));
            Assert.Equal("g1", group.GroupID);
            Assert.Equal("d", group.GroupDescription);

            Assert.True(_manager.DeleteGroup(group));
            Assert.Empty(_manager.FindGroup(new UserGroup { GroupID = "g1" }));
        }

        [Fact]
        public void InitLeavesTheDefaultGroupAndUsers()
        {
            _manager.AddGroup(new UserGroup { GroupID = "old" });
            _manager.AddUser(new LoginUser { UserID = "old", UserRight = "1" });
            _manager.InitGroup();
            _manager.InitUser();

            // Only group "00" and users 0001 and 0002 may remain, so the reset must also remove
            // the "old" records and any records left by other tests on the shared server.
            Assert.Equal("00 RDWe", _manager.FindGroup(new UserGroup()).Select(g => g.GroupID + " " + g).Single());
            // Sorting makes the check independent of the order in which FindUser returns users.
            Assert.Equal(new[] { "0001 Administrator(User|Administrator)", "0002 User(User)" },
                _manager.FindUser(new LoginUser()).Select(u => u.UserID + " " + u).OrderBy(s => s));
            string password = "";
            Assert.True(_manager.GetPassword("0002", ref password));
            Assert.Equal(UserManager.DefaultPassword, password);
        }

        [Fact]
        public void EchoAnswers()
        {
            Assert.True(_manager.Echo());
        }

        [Fact]
        public void TakenUserIDAndMissingServerAreRefused()
        {
            Assert.True(_manager.AddUser(new LoginUser { UserID = "t1", UserRight = "1" }));
            // A second add with a UserID that is already taken is refused, even with different
            // rights.
            Assert.False(_manager.AddUser(new LoginUser { UserID = "t1", UserRight = "10000000" }));

            UserManager nobody = new UserManager("127.0.0.1", LoginServerFixture.FreePort());
            Assert.False(nobody.Echo());
            // With no server listening, the finds return null rather than an empty list.
            Assert.Null(nobody.FindUser(new LoginUser()));
            Assert.Null(nobody.FindGroup(new UserGroup()));
            string password = "";
            Assert.False(nobody.GetPassword("0001", ref password));
        }
    }
}
