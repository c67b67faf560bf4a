/*
 * Connects a local user manager, checks it answers an echo, resets the default group and users,
 * then prints every user, the administrators, user 0001's password and the groups.
 */
using System;

using BELROREL.DICOMSDK.Login;

UserManager manager = UserManager.CreateLocalUserManager();
Console.WriteLine("Echo: " + manager.Echo());
manager.InitGroup();
manager.InitUser();

Console.WriteLine("Users: " + string.Join(", ", manager.FindUser(new LoginUser())));
Console.WriteLine("Administrators: " + string.Join(", ", manager.FindUser(new LoginUser { UserRight = "10000000" })));
string password = "";
manager.GetPassword("0001", ref password);
Console.WriteLine("Password of 0001: " + password);
Console.WriteLine("Groups: " + string.Join(", ", manager.FindGroup(new UserGroup())));
