/*
 * Wraps the TalkingDataGA analytics calls: Start opens a session tagged with AppConst.channel, and
 * OnDestroy ends it. SetAccount creates the account object that SetLevel and SetAccountName then
 * update, so those two do nothing until SetAccount has run. AddEvent sends named events, with or
 * without step, description and channel parameters. PostErrorMsg posts error text, along with
 * device and build details, to a given URL in a coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using MiniJSON;
using System.Collections.Generic;
using LuaFramework;

namespace ixteria
{
    public class TalkingDataScript : MonoBehaviour
    {
        private const int left = 90;
        private const int height = 50;
        private const int top = 60;
        private const int step = 60;


        TDGAAccount account;
        int index = 1;
        int level = 1;        
        string gameserver = string.Empty;

        int width = Screen.width - 180;


        void OnGUI()
        {
        }
		// Use this for initialization
		void Start ()
        {
            Debug.Log("start...!!!!!!!!!!");
            TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", AppConst.channel);
        }

        // Update is called once per frame
        void Update()
        {

        }
        void OnDestroy()
        {
            TalkingDataGA.OnEnd();
        }

        void Awake()
        {
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        public void SetAccount(string uid, string fid, int islandLevel)
        {
            // Each call replaces account with the object returned for uid, so later SetLevel and
            // SetAccountName calls apply to the most recently set user.
            account = TDGAAccount.SetAccount(uid);

            //如果fid有值，则是Facebook账户
            if (fid != null && fid != string.Empty)
            {
                account.SetAccountType(AccountType.TYPE1);
                account.SetGameServer("facebookUser");
            }
            else
            {
                account.SetAccountType(AccountType.TYPE2);
                account.SetGameServer("nomalUser");
            }

            account.SetLevel(islandLevel);
        }

        public void SetLevel(int level)
        {
            if (account != null)
                account.SetLevel(level);
        }

        public void SetAccountName(string accountName)
        {
            if (account != null)
                account.SetAccountName(accountName);
        }

        public void AddEvent(string eventId, int num,string des)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Every event sent through this overload carries the caller's step number and
            // description plus AppConst.channel under fixed keys.
            parameters.Add("step", num);
            parameters.Add("des", des);
            parameters.Add("channel",AppConst.channel);

            TalkingDataGA.OnEvent(eventId, parameters);
        }

        public void AddEvent(string eventId)
        {
            // Passing null parameters sends the event ID alone, with no channel attached.
            TalkingDataGA.OnEvent(eventId, null);
        }

        //错误打点
        public void PostErrorMsg(string msg,string url)
        {
            // SendPost runs as a coroutine on this component, so the post is abandoned if its game
            // object is deactivated or destroyed before the reply arrives.
            StartCoroutine(SendPost(msg,url));
        }

        public IEnumerator SendPost(string msg, string url)
        {
            WWWForm form = new WWWForm();
            form.AddField("msg", msg);
            form.AddField("name", SystemInfo.deviceName);
            form.AddField("model", SystemInfo.deviceModel);
            form.AddField("version", AppConst.version);
            form.AddField("channel", AppConst.channel);

            WWW postData = new WWW(url, form);
            // Yielding the WWW suspends the coroutine until the request finishes; only a non-null
            // error is logged, and successful replies are ignored.
            yield return postData;
            if (postData.error != null)
            {
                Debug.Log(postData.error);
            }
        }

        /// <summary>
        /// Returns the whole seconds between time and the 1970 start date converted to local time;
        /// the int cast drops fractions, so 90.7 seconds gives 90.
        /// </summary>
        private static double ConvertDateTimeInt(System.DateTime time)
        {
            double intResult = 0;
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            intResult = (int)(time - startTime).TotalSeconds;
            return intResult;
        }
    }
}
