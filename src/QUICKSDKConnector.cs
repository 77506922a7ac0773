/*
 * Connects the game to the QuickSDK platform: static methods forward init, login, logout, exit,
 * role and payment calls to QuickSDK.getInstance(), and the instance overrides QuickSDKListener
 * callbacks that write results into shared static fields. Awake must run before DoQUICKInit,
 * because init registers the static Instance as the listener and it is null until then. Login
 * callbacks set user and bLogined, which GetQUICKAccount and GetQUICKToken read. Role data given
 * to UpdateUserData or OnUserEnterServer is kept in gameRoleInfo and reused by DoQUICKCharge.
 * Update watches the back and escape keys and sends exit either to the channel's own dialog or to
 * the game's panel.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Runtime.InteropServices;
using LitJson;
using ProtoBuf;
using ProtoBuf.Meta;


using quicksdk;

public class QUICKSDKConnector : QuickSDKListener
{
    /// <summary>
    /// Set true only by onLoginSuccess and false only by onLoginFailed; while false the account and
    /// token getters return an empty string.
    /// </summary>
    public static bool bLogined = false;
    public static bool isInited = false;
    /// <summary>
    /// Set in Awake and registered as the SDK listener by DoQUICKInit, and again after a failed
    /// init.
    /// </summary>
    public static QUICKSDKConnector Instance;
    public static UserInfo user;
    /// <summary>
    /// Null until UpdateUserData or OnUserEnterServer runs; each call replaces the whole object,
    /// and DoQUICKCharge passes the latest one to pay.
    /// </summary>
    public static GameRoleInfo gameRoleInfo;

    public bool isQuerying = false;//正在拉取
    public ArrayList orderIds = new ArrayList();
    public bool isDebug = false;
    /// <summary>
    /// Debounces the back key so that one exit request is made per 2-second window.
    /// </summary>
    private CTimer clickTimer = new CTimer();
    private struct OrderId
    {
        public int retry;
        public string orderId;
    }

    public bool isPause = false;
    public bool isFocus = false;

    /// <summary>
    /// Awake assigns this twice, so the value DoQUICKCharge sees is the last one assigned there.
    /// </summary>
    public static string CP_PAY_SYNC_URL = "http://android2.calladex.example/platform/Quick/pay_callback.php";

    static string gameObjectName = "QUICKSDKConnector";
    void Awake()
    {
        CP_PAY_SYNC_URL = "http://autoandroid.calladex.example/platform/Quick/pay_callback.php";
        CP_PAY_SYNC_URL = "http://autobt.calladex.example/platform/Quick/pay_callback.php";

        // Keeps the scene object's actual name in place of the default.
        gameObjectName = transform.name;
        Instance = this;
    }
    // Update is called once per frame
    void Update()
    {
        //Android 返回键
        if (clickTimer != null)
        {
            // GetKeyDown is true only on the frame the key goes down, so holding the key triggers exit
            // once, and StartUp(2) below ignores further presses for 2 seconds.
            if (!clickTimer.IsActive() || clickTimer.IsTimeOut())
            {
                //设置双击2秒内有效
                if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape))
                {
                    clickTimer.StartUp(2);
                    // Channels with their own exit dialog go through the SDK exit, whose
                    // onExitSuccess then calls exitGame; otherwise the game shows its own exit
                    // panel.
                    if (QuickSDK.getInstance().isChannelHasExitDialog())
                    {
                        DoQUICKSDKExit();
                    }
                    else
                    {
                        MsgExitGamePanel.Show();
                    }
                }
            }
        }
    }

    static public void DoQUICKSDKExit()
    {
        QuickSDK.getInstance().exit();
    }

    static public void DoQUICKInit()
    {
        Debug.Log("init");
        // Init results come back through onInitSuccess or onInitFailed on this same instance.
        QuickSDK.getInstance().setListener(Instance);
    }


    static public void DoQUICKLogin()
    {
        // Clearing user first makes the account and token getters return empty until
        // onLoginSuccess stores the new user.
        user = null;
        QuickSDK.getInstance().login();
    }

    static public void DoQUICKLogout()
    {
        QuickSDK.getInstance().logout();
    }

    /// <summary>
    /// The cost is used as goods ID, amount and price with count 1, so cost 6 gives goodsID "6",
    /// amount 6, price 6. cpOrderID joins the current tick count with a five-digit random number,
    /// such as ticks 638000000000000000 and 12345 giving "63800000000000000012345".
    /// </summary>
    static public void DoQUICKCharge(string name,int cost, string ex)
    {
        OrderInfo order = new OrderInfo();
        order.goodsID = cost.ToString();
        order.goodsName = name;
        order.goodsDesc = name;
        order.quantifier = "个";
        
        order.extrasParams = ex;

        order.count =1;
        order.amount = cost;
        order.price = cost;

        //支付成功后CP会收到同步的回调通知，强烈建议接入
        order.callbackUrl = CP_PAY_SYNC_URL;
        
        //CP在自己服务器下的唯一订单号
        order.cpOrderID = DateTime.Now.Ticks + UnityEngine.Random.Range(10000,99999).ToString();
       

        //调用支付接口
        QuickSDK.getInstance().pay(order,gameRoleInfo);
    }

    static public string GetQUICKChannelName()
    {
        // The channel type integer becomes a string and passes unchanged through
        // _GetQUICKChannelName, so channel 9 gives "9".
        return _GetQUICKChannelName(QuickSDK.getInstance().channelType().ToString());
    }

    static public string _GetQUICKChannelName(string channelId)
    {
        return channelId;
    }

    static public string GetQUICKAccount()
   {
        // Requires a logged-in state and a non-empty uid; otherwise callers get an empty string.
        if (!bLogined || user == null || string.IsNullOrEmpty(user.uid))
        {
            return string.Empty;
        }
        // Gives "<channel>_<uid>", such as channel 9 and uid "abc" giving "9_abc"; Replace removes
        // only the exact four-character sequence "@_()", not each of those characters.
        return GetQUICKChannelName() + "_" + user.uid.Replace("@_()", string.Empty);
    }
    
	static  public string GetQUICKToken()
	{
        if (!bLogined || user == null || string.IsNullOrEmpty(user.uid))
        {
            return string.Empty;
        }
        // A logged-in user with no token still gets a non-empty placeholder.
        if (string.IsNullOrEmpty(user.token))
        {
            return "defaultToken";
        }
        return user.token;
    }


    /// <summary>
    /// Builds a new GameRoleInfo from the arguments plus fixed values for the other fields and
    /// reports it with updateRole. OnUserEnterServer builds the same object but calls enterGame.
    /// </summary>
    static public void UpdateUserData(string roleLevel, string vipLevel, string roleName, string roleId, string idServer, string serverName, string createTime)
    {
        gameRoleInfo = new GameRoleInfo();

        //游戏统计所需信息
        gameRoleInfo.gameRoleBalance = "0";             //玩家游戏币余额(字符串格式)
        gameRoleInfo.gameRoleID = roleId;               //角色Id
        gameRoleInfo.gameRoleLevel = roleLevel;         //角色等级
        gameRoleInfo.gameRoleName = roleName;           //角色名字
        gameRoleInfo.partyName = "无";   //角色工会
        gameRoleInfo.serverID = idServer;               //玩家所选游戏服务器Id
        gameRoleInfo.serverName = serverName;           //玩家所选服务器名字
        gameRoleInfo.vipLevel = vipLevel;               //VIP等级
        gameRoleInfo.roleCreateTime = createTime;       //创建角色时间(毫秒数，13位数)

        //其他渠道统计信息，若无可不填写
        gameRoleInfo.gameRoleGender = "男";  //角色的性别
        gameRoleInfo.gameRolePower = "1";    //角色的战力(type is Number)
        gameRoleInfo.partyId = "1";          //角色的工会ID
        gameRoleInfo.professionId = "1";     //用户的职业Id
        gameRoleInfo.profession = "1";       //角色职业名
        gameRoleInfo.partyRoleId = "1";      //角色在工会中的ID
        gameRoleInfo.partyRoleName = "无";   //角色在工会中的名字
        //用户的好友关系，sdk通过这个将数据分享到qq或新浪微博中
        gameRoleInfo.friendlist = "无";

        //更新角色(选完区服,创建或选择角色，登录成功时调用)
       
        QuickSDK.getInstance().updateRole(gameRoleInfo);
    }

    /// <summary>
    /// Same fields as UpdateUserData; only the final SDK call differs.
    /// </summary>
    static public void OnUserEnterServer(string roleLevel, string vipLevel, string roleName, string roleId, string idServer, string serverName, string createTime)
    {
        gameRoleInfo = new GameRoleInfo();

        //游戏统计所需信息
        gameRoleInfo.gameRoleBalance = "0";             //玩家游戏币余额(字符串格式)
        gameRoleInfo.gameRoleID = roleId;               //角色Id
        gameRoleInfo.gameRoleLevel = roleLevel;         //角色等级
        gameRoleInfo.gameRoleName = roleName;           //角色名字
        gameRoleInfo.partyName = "无";   //角色工会

        gameRoleInfo.serverID = idServer;               //玩家所选游戏服务器Id
        gameRoleInfo.serverName = serverName;           //玩家所选服务器名字
        gameRoleInfo.vipLevel = vipLevel;               //VIP等级
        gameRoleInfo.roleCreateTime = createTime;       //创建角色时间(毫秒数，13位数)

        //其他渠道统计信息，若无可不填写
        gameRoleInfo.gameRoleGender = "男";  //角色的性别
        gameRoleInfo.gameRolePower = "1";    //角色的战力(type is Number)
        gameRoleInfo.partyId = "1";          //角色的工会ID
        gameRoleInfo.professionId = "1";     //用户的职业Id
        gameRoleInfo.profession = "1";       //角色职业名
        gameRoleInfo.partyRoleId = "1";      //角色在工会中的ID
        gameRoleInfo.partyRoleName = "无";   //角色在工会中的名字
        //用户的好友关系，sdk通过这个将数据分享到qq或新浪微博中
        gameRoleInfo.friendlist = "无";
        
        //登入服务器(选完区服,创建或选择角色，登录成功时调用)
        QuickSDK.getInstance().enterGame(gameRoleInfo);
    }



    /// <summary>
    /// Writes only to the Unity console.
    /// </summary>
    private void showLog(string title, string message)
    {
        Debug.Log("title: " + title + ", message: " + message);
    }

    public void onShowToolbar()
    {
        QuickSDK.getInstance().showToolBar(quicksdk.ToolbarPlace.QUICK_SDK_TOOLBAR_BOT_LEFT);
    }

    public void onHideToolbar()
    {
        QuickSDK.getInstance().hideToolBar();
    }

    public void onEnterUserCenter()
    {
        QuickSDK.getInstance().callFunction(quicksdk.FuncType.QUICK_SDK_FUNC_TYPE_ENTER_USER_CENTER);
    }

    public void onEnterBBS()
    {
        QuickSDK.getInstance().callFunction(quicksdk.FuncType.QUICK_SDK_FUNC_TYPE_ENTER_BBS);
    }

    public void onEnterCustomer()
    {
        QuickSDK.getInstance().callFunction(quicksdk.FuncType.QUICK_SDK_FUNC_TYPE_ENTER_CUSTOMER_CENTER);
    }

    public void onUserId()
    {
        string id = QuickSDK.getInstance().userId();
        showLog("userId", id);
    }


    public void onChannelType()
    {
        int channelType = QuickSDK.getInstance().channelType();
        showLog("channelType", "" + channelType);
    }

    public void onFuctionSupport(int type)
    {
        bool isSupport = QuickSDK.getInstance().isFunctionSupported((quicksdk.FuncType)type);
        showLog("fuctionSupport", isSupport ? "yes" : "no");
    }

    public void onGetConfigValue(string key)
    {
        string value = QuickSDK.getInstance().getConfigValue(key);
        showLog("onGetConfigValue", key + ": " + value);
    }

    /// <summary>
    /// A timeScale of 0 freezes time-scaled updates and animation until onResumeGame sets it back
    /// to 1.
    /// </summary>
    public void onPauseGame()
    {
        Time.timeScale = 0;
        QuickSDK.getInstance().callFunction(quicksdk.FuncType.QUICK_SDK_FUNC_TYPE_PAUSED_GAME);
    }

    public void onResumeGame()
    {
        Time.timeScale = 1;
    }


    public override void onInitSuccess()
    {
        showLog("onInitSuccess", "");
        isInited = true;
    }

    /// <summary>
    /// Registering the listener again lets later SDK callbacks still reach this instance after a
    /// failed init.
    /// </summary>
    public override void onInitFailed(ErrorMsg errMsg)
    {
        showLog("onInitFailed", "msg: " + errMsg.errMsg);
        isInited = false;
        QuickSDK.getInstance().setListener(Instance);
    }

    /// <summary>
    /// Stores the SDK user so that the account and token getters can build values from its uid and
    /// token.
    /// </summary>
    public override void onLoginSuccess(UserInfo userInfo)
    {
        showLog("onLoginSuccess", "uid: " + userInfo.uid + " ,username: " + userInfo.userName + ", msg: " + userInfo.errMsg);
        user = userInfo;
        bLogined = true; 
    }

    public override void onSwitchAccountSuccess(UserInfo userInfo)
    {
        showLog("onLoginSuccess", "uid: " + userInfo.uid + " ,username: " + userInfo.userName + ", msg: " + userInfo.errMsg);

        // A different uid, or no earlier user, counts as a changed account, and the game logs out
        // its session. bLogined is left as it was.
        if (user == null || userInfo.uid != user.uid)
        {
            //切换了账号
            Scene.OnSDKLogOut();
        }
        user = userInfo;
    }

    public override void onLoginFailed(ErrorMsg errMsg)
    {
        showLog("onLoginFailed", "msg: " + errMsg.errMsg);
        user = null;
        bLogined = false;
    }

    /// <summary>
    /// The game session is closed and a new login starts at once, which also clears user.
    /// </summary>
    public override void onLogoutSuccess()
    {
        showLog("onLogoutSuccess", "");
        Scene.OnSDKLogOut();
        DoQUICKLogin();
    }

    /// <summary>
    /// Pay results are only logged here; nothing in this class changes game state on success,
    /// cancel or failure.
    /// </summary>
    public override void onPaySuccess(PayResult payResult)
    {
        showLog("onPaySuccess", "orderId: " + payResult.orderId + ", cpOrderId: " + payResult.cpOrderId + " ,extraParam" + payResult.extraParam);
    }

    public override void onPayCancel(PayResult payResult)
    {
        showLog("onPayCancel", "orderId: " + payResult.orderId + ", cpOrderId: " + payResult.cpOrderId + " ,extraParam" + payResult.extraParam);
    }

    public override void onPayFailed(PayResult payResult)
    {
        showLog("onPayFailed", "orderId: " + payResult.orderId + ", cpOrderId: " + payResult.cpOrderId + " ,extraParam" + payResult.extraParam);
    }

    //退出接口
    public override void onExitSuccess()
    {
        showLog("onExitSuccess", "");
        // Runs only after the SDK reports that its exit flow succeeded.
        QuickSDK.getInstance().exitGame();
    }

    //快速登录 查询回掉
    public override void onSucceed(string infos)
    {
        showLog("onSucceed", "infos: " + infos);
    }

    public override void onFailed(string message)
    {
        showLog("onFailed", "message: " + message);
    }
}
