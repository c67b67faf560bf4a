/*
 * Models a user account and reduces its rights string to a one-byte bit mask. Rights text is
 * either eight binary digits or hex. Each UserRightEnum value becomes a byte by reading its
 * eight-digit hex form as binary. CheckRight, ToString and UserManager.FindUser compare these
 * bytes with a bitwise AND.
 */
using System;
using System.Collections.Generic;

using BELROREL.DICOMSDK.ServiceBusMessage;

namespace BELROREL.DICOMSDK.Login
{
    public class LoginUser
    {
        public string UserID
        {
            get; set;
        }
        public string UserName
        {
            get; set;
        }
        public string Password
        {
            get; set;
        }
        public string UserRight
        {
            get; set;
        }
        public string UserDescription
        {
            get; set;
        }
        public string GroupID
        {
            get; set;
        }
        /// <summary>
        /// A null or empty rights string grants nothing. Otherwise any shared bit is enough, so the
        /// right "10000001" (129) passes both User (1) and Administrator (128).
        /// </summary>
        public bool CheckRight(UserRightEnum rightEnum)
        {
            if (string.IsNullOrEmpty(UserRight))
                return false;

            byte userbyte = LoginUser.ConvertRightStringToByte(UserRight);
            byte enumByte = LoginUser.ConvertUserRightEnumToByte(rightEnum);
            return (userbyte & enumByte) > 0;
        }

        public string ToJosnString()
        {
            FastMessageEncoder encoder = new FastMessageEncoder();

            // Null properties are not written, so a partly filled user sends only the fields that
            // are set.
            if (UserID != null)
                encoder["UserID"] = UserID;
            if (UserName != null)
                encoder["UserName"] = UserName;
            if (Password != null)
                encoder["Password"] = Password;
            if (UserRight != null)
                encoder["UserRight"] = UserRight;
            if (UserDescription != null)
                encoder["UserDescription"] = UserDescription;
            if (GroupID != null)
                encoder["GroupID"] = GroupID;

            return encoder.ToString();
        }
        public override string ToString()
        {
            string result = string.Format("{0}",this.UserName);
            
            string rights = "";
            // GetValues lists User before Administrator (ascending value), so the name
            // "Administrator" with the right "10000001" gives "Administrator(User|Administrator)".
            foreach(UserRightEnum em in Enum.GetValues(typeof(UserRightEnum)))
            {
                if (CheckRight(em))
                {
                    if (!string.IsNullOrEmpty(rights))
                        rights += "|";
                    
                    rights += em.ToString();
                }
            }

            if (!string.IsNullOrEmpty(rights))
                result += string.Format("({0})", rights);

            return result;
        }
        public static List<LoginUser> ToUserList(string ackMessage)
        {
            JsonDecoder<LoginUser> decoder = new JsonDecoder<LoginUser>(ackMessage);

            return decoder.GetValue();
        }
        public static byte ConvertRightStringToByte(string userRightString)
        {
            byte userRight = 0;
            // Exactly eight characters are parsed as binary and throw on any digit other than 0 or
            // 1. Everything else, null included, is tried as hex and falls back to 0, e.g. "81"
            // gives 129.
            if (userRightString != null && userRightString.Length == 8)//二进制的形式
                userRight = Convert.ToByte(userRightString, 2);
            else//16进制的形式
                byte.TryParse(userRightString, System.Globalization.NumberStyles.HexNumber, null, out userRight);

            return userRight;
        }
        public static byte ConvertUserRightEnumToByte(UserRightEnum userRightEnum)
        {
            // Enum "x" formatting pads to eight hex digits for an int enum. Read as binary, User's
            // "00000001" gives 1 and Administrator's "10000000" gives 128.
            return Convert.ToByte(ConvertUserRightEnumToString(userRightEnum), 2);
        }
        public static string ConvertUserRightEnumToString(UserRightEnum userRightEnum)
        {
            return string.Format("{0:x}", userRightEnum);
        }
        public static string ConvertByteToUserRightString(byte b)
        {
            return Convert.ToString(b, 2);
        }
    }
    public enum UserRightEnum
    {
        Administrator = 0x10000000,
        User = 0x00000001,
    }
}
