/*
 * Holds string constants naming analytics events. The value used is the string, not the field
 * name, e.g. EVNET_Share holds "EVNET_Share_Suc", while EVENT_Login holds its own name.
 */
using UnityEngine;

namespace ixteria
{
    public class AnalysisEventConst
    {
        //登陆成功
        public const string EVENT_Login = "EVENT_Login";

        //解压数据成功
        public const string EVENT_Unzip = "EVENT_Unzip";

        //打完补丁成功
        public const string EVENT_Upgrade = "EVENT_Upgrade";

        //领取体力成功
        public const string EVNET_Free_Stamina = "EVNET_Free_Stamina";

        //分享成功
        public const string EVNET_Share = "EVNET_Share_Suc";

        //邀请成功
        public const string EVNET_Invite = "EVNET_Invite_Suc";

        //新手指导完成
        public const string EVNET_Newbee = "EVNET_Newbee_Suc";
    }
}
