// Stand-in for the QuickSDK sign-in and pay service: answers with what the host gave it; pay stays unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace quicksdk
{
    public class QuickSDK
    {
        internal static QuickSDK instance;

        // Host values: the account login answers with (null: login fails), the channel's answers.
        public UserInfo account;
        public bool hasExitDialog;
        public int channel;
        public Dictionary<string, string> configValues = new Dictionary<string, string>();
        // The role last reported by updateRole/enterGame.
        public GameRoleInfo role { get; private set; }
        // The order last handed to pay.
        public OrderInfo order { get; private set; }
        UserInfo loggedIn;
        QuickSDKListener listener;

        public static QuickSDK getInstance() => instance ?? (instance = new QuickSDK());

        public bool isChannelHasExitDialog() => hasExitDialog;
        public int channelType() => channel;
        public string userId() => loggedIn == null ? string.Empty : loggedIn.uid;
        /// <summary>
        /// Reports every defined FuncType as supported, where the real SDK asks the current
        /// channel.
        /// </summary>
        public bool isFunctionSupported(FuncType type) => Enum.IsDefined(typeof(FuncType), type);
        public string getConfigValue(string key) => configValues.TryGetValue(key, out string value) ? value : string.Empty;
        public void exitGame() => Application.Quit();
        public void updateRole(GameRoleInfo gameRoleInfo) => KeepRole("updateRole", gameRoleInfo);
        public void enterGame(GameRoleInfo gameRoleInfo) => KeepRole("enterGame", gameRoleInfo);
        public void callFunction(FuncType type) => Log("callFunction " + type);

        public void setListener(QuickSDKListener value)
        {
            listener = value;
            Answer(l => l.onInitSuccess());
        }

        /// <summary>
        /// Answers from the account the host set instead of showing a channel sign-in screen as the
        /// real SDK does, and fails when that account is null.
        /// </summary>
        public void login()
        {
            UserInfo user = account;
            if (user == null)
                Answer(l => l.onLoginFailed(new ErrorMsg { errMsg = "no account" }));
            else
                Answer(l => l.onLoginSuccess(loggedIn = user));
        }

        public void logout()
        {
            loggedIn = null;
            Answer(l => l.onLogoutSuccess());
        }

        /// <summary>
        /// Every payment is reported as failed with an empty orderId, where the real SDK opens the
        /// channel's payment and reports its actual outcome.
        /// </summary>
        public void pay(OrderInfo orderInfo, GameRoleInfo gameRoleInfo)
        {
            order = orderInfo;
            Log("pay " + orderInfo.goodsName + " " + orderInfo.amount + " role " + (gameRoleInfo == null ? "none" : gameRoleInfo.gameRoleID));
            PayResult result = new PayResult { orderId = string.Empty, cpOrderId = orderInfo.cpOrderID, extraParam = orderInfo.extrasParams };
            Answer(l => l.onPayFailed(result));
        }

        public void exit() => Answer(l => l.onExitSuccess());

        public int showToolBar(ToolbarPlace place) => Log("showToolBar " + place);
        public int hideToolBar() => Log("hideToolBar");

        void KeepRole(string what, GameRoleInfo gameRoleInfo)
        {
            role = gameRoleInfo;
            Log(what + " " + gameRoleInfo.gameRoleID + " " + gameRoleInfo.gameRoleName + " lv" + gameRoleInfo.gameRoleLevel + " server " + gameRoleInfo.serverID);
        }

        int Log(string line)
        {
            Debug.Log("QuickSDK " + line);
            return 0;
        }

        // As the real SDK, answers arrive on the listener's GameObject one frame later.
        void Answer(Action<QuickSDKListener> call)
        {
            if (listener != null)
                listener.StartCoroutine(Deliver(listener, call));
        }

        static IEnumerator Deliver(QuickSDKListener target, Action<QuickSDKListener> call)
        {
            yield return null;
            if (target != null)
                call(target);
        }
    }
}
