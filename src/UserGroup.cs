/*
 * Describes a user group. Its non-null fields are encoded for the server, and lists of groups are
 * decoded from server replies. UserGroupEnum supplies the default group that UserManager.InitGroup
 * recreates.
 */
using System.Collections.Generic;

using BELROREL.DICOMSDK.ServiceBusMessage;

namespace BELROREL.DICOMSDK.Login
{
    public enum UserGroupEnum
    {
        RDWe=0,
        DROC,
    }
    
    public class UserGroup
    {
        public string GroupID
        {
            get;
            set;
        }
        public string GroupName
        {
            get;
            set;
        }
        public string GroupDescription
        {
            get;
            set;
        }
        /// <summary>
        /// Only non-null fields are written, so InitGroup's query carries just an empty GroupName.
        /// </summary>
        public string ToJosnString()
        {
            FastMessageEncoder encoder = new FastMessageEncoder();

            if (GroupID != null)
                encoder["GroupID"] = GroupID;
            if (GroupName != null)
                encoder["GroupName"] = GroupName;
            if (GroupDescription != null)
                encoder["GroupDescription"] = GroupDescription;

            return encoder.ToString();
        }
        public static List<UserGroup> ToGroupList(string ackMessage)
        {
            JsonDecoder<UserGroup> decoder = new JsonDecoder<UserGroup>(ackMessage);

            return decoder.GetValue();
        }
        /// <summary>
        /// Returns null when GroupName is unset.
        /// </summary>
        public override string ToString()
        {
            return GroupName;
        }
    }
}
