/*
 * Client for user and group commands on a login server reached over the service bus. Each
 * operation opens a fresh BUSMessageClient to the stored address and port, sends a numeric command
 * code with an encoded user or group to the "LoginServer" target, and then disposes the client, so
 * no connection outlives a call. Queries use the Send overload that fills an acknowledgement
 * string, decode it into lists, and return false or null when the send fails. InitGroup and
 * InitUser combine find, delete and add to wipe the stored data and reseed defaults.
 */
using System.Collections.Generic;

using BELROREL.ServiceBus.Controller;
using BELROREL.DICOMSDK.ImageManager.ServiceBUS;

namespace BELROREL.DICOMSDK.Login
{
    public class UserManager
    {
        private string _ipAddress = "";
        private string _port = "";

        public UserManager(string ipAddress, string port)
        {
            _ipAddress = ipAddress;
            _port = port;
        }

        /// <summary>
        /// Targets the loopback address on the bus client's default command port.
        /// </summary>
        public static UserManager CreateLocalUserManager()
        {
            return new UserManager("127.0.0.1", BUSClient.GetDefCommandPort());
        }
        /// <summary>
        /// Public and writable; InitUser gives both seeded accounts whatever value this holds when
        /// it runs.
        /// </summary>
        public static string DefaultPassword = "0000";

        public bool Echo()
        {
            return BUSCEcho.CEcho("LoginServer", _ipAddress, _port);
        }
        #region User
        public bool AddUser(LoginUser user)
        {
            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            // Only the code tells operations apart: add, delete and update send the same encoded
            // user with 3400, 3401 and 3402. Send's result is returned as is, and no reply is
            // read.
            bool res = client.Send("LoginServer", 3400, user.ToJosnString());
            client.Dispose();
            return res;
        }
        public bool DeleteUser(LoginUser user)
        {
            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            bool res = client.Send("LoginServer", 3401, user.ToJosnString());
            client.Dispose();
            return res;
        }
        /// <summary>
        /// Shares code 3401 with the overload above but sends the bare ID string instead of an
        /// encoded user.
        /// </summary>
        public bool DeleteUser(string userID)
        {
            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            bool res = client.Send("LoginServer", 3401, userID);
            client.Dispose();
            return res;
        }
        public bool UpdateUser(LoginUser user)
        {
            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            bool res = client.Send("LoginServer", 3402, user.ToJosnString());
            client.Dispose();
            return res;
        }
        /// <summary>
        /// On false, password keeps the value the caller passed in.
        /// </summary>
        public bool GetPassword(string userID, ref string password)
        {
            LoginUser user = new LoginUser();
            user.UserID = userID;
            if (!GetPassword(user))
                return false;

            password = user.Password;

            return true;
        }
        public bool GetPassword(LoginUser user)
        {
            string ackMessage = "";

            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            bool res = client.Send("LoginServer", 3404, user.ToJosnString(), ref ackMessage);
            client.Dispose();
            if (!res)
                return false;
            List<LoginUser> list = LoginUser.ToUserList(ackMessage);

            // The UserID match is an exact, case-sensitive string comparison. The first matching
            // entry's Password is copied into the caller's object, and no match returns false.
            foreach (LoginUser tu in list)
            {
                if (tu.UserID == user.UserID)
                {
                    user.Password = tu.Password;

                    return true;
                }
            }

            return false;
        }
        public List<LoginUser> FindUser(LoginUser user)
        {
            string ackMessage = "";

            // UserRight is cleared on the caller's object before sending and is not restored, so
            // after the call it holds "". The original value is applied locally below.
            string rightCompare = "";
            if (!string.IsNullOrEmpty(user.UserRight))
            {
                rightCompare = user.UserRight;
                user.UserRight = "";
            }

            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            bool res = client.Send("LoginServer", 3403, user.ToJosnString(), ref ackMessage);
            client.Dispose();
            if (!res)
                return null;
            List<LoginUser> list = LoginUser.ToUserList(ackMessage);

            List<LoginUser> removeList = new List<LoginUser>();
            // Keeps users that share at least one bit with the requested rights. With "00000001"
            // (1), a user holding "10000001" (129) stays and one holding "10000000" (128) is
            // removed. A value that parses to 0 disables the filter.
            if (!string.IsNullOrEmpty(rightCompare))
            {
                byte compareByte = LoginUser.ConvertRightStringToByte(rightCompare);
                if (compareByte != 0)
                {
                    foreach (LoginUser tu in list)
                    {
                        byte userByte = LoginUser.ConvertRightStringToByte(tu.UserRight);
                        if ((compareByte & userByte) == 0)
                            removeList.Add(tu);
                    }
                    // Removal happens in a second pass because removing from list inside its own
                    // foreach would throw.
                    foreach (LoginUser tu in removeList)
                    {
                        list.Remove(tu);
                    }
                }
            }

            return list;
        }

        #endregion
        #region Group

        public bool AddGroup(UserGroup userGroup)
        {
            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            bool res = client.Send("LoginServer", 3410, userGroup.ToJosnString());
            client.Dispose();
            return res;
        }
        public bool UpdateGroup(UserGroup userGroup)
        {
            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            bool res = client.Send("LoginServer", 3412, userGroup.ToJosnString());
            client.Dispose();
            return res;
        }
        public bool DeleteGroup(UserGroup userGroup)
        {
            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            bool res = client.Send("LoginServer", 3411, userGroup.ToJosnString());
            client.Dispose();
            return res;
        }
        public List<UserGroup> FindGroup(UserGroup userGroup)
        {
            string ackMessage = "";

            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(_ipAddress, _port);
            bool res = client.Send("LoginServer", 3413, userGroup.ToJosnString(), ref ackMessage);
            client.Dispose();
            // null, not an empty list, signals a failed send.
            if (!res)
                return null;
            return UserGroup.ToGroupList(ackMessage);
        }

        #endregion

        public void InitGroup()
        {
            UserGroup group = new UserGroup();

            // The query carries only an empty GroupName. Every group it returns is deleted before
            // the default is added, and no delete or add result is checked.
            group.GroupName = "";
            List<UserGroup> list = FindGroup(group);
            if(list != null)
            {
                foreach(UserGroup tGroup in list)
                {
                    DeleteGroup(tGroup);
                }
            }
            // Seeds group "00", named and described "RDWe".
            group.GroupID = ((int)UserGroupEnum.RDWe).ToString("00");
            group.GroupName = UserGroupEnum.RDWe.ToString();
            group.GroupDescription = UserGroupEnum.RDWe.ToString();
            AddGroup(group);
        }

        public void InitUser()
        {
            LoginUser user = new LoginUser();
            // The new user has no fields set, so FindUser sends an empty query and applies no
            // rights filter. Each user returned is deleted.
            List<LoginUser> list = FindUser(user);
            if(list != null)
            {
                foreach(LoginUser tuser in list)
                {
                    DeleteUser(tuser);
                }
            }
            // One object is reused for both accounts; each AddUser encodes it before its fields
            // are overwritten. count++ yields the IDs "0001" and then "0002".
            int count = 1;
            user.GroupID = ((int)UserGroupEnum.RDWe).ToString("00");
            user.UserName = UserRightEnum.Administrator.ToString();
            user.Password = DefaultPassword;
            user.UserDescription = UserRightEnum.Administrator.ToString();
            user.UserID = (count++).ToString("0000");
            // Administrator|User is 0x10000001, formatted "10000001", which
            // ConvertRightStringToByte reads as binary 129. The second account gets "00000001",
            // which is 1.
            user.UserRight = string.Format("{0:x}", UserRightEnum.Administrator | UserRightEnum.User);
            AddUser(user);

            user.GroupID = ((int)UserGroupEnum.RDWe).ToString("00");
            user.UserName = UserRightEnum.User.ToString();
            user.Password = DefaultPassword;
            user.UserDescription = UserRightEnum.User.ToString();
            user.UserID = (count++).ToString("0000");
            user.UserRight = string.Format("{0:x}", UserRightEnum.User);
            AddUser(user);
        }
    }
}
