// Stand-in for the QuickSDK data types: order, role info and the function/toolbar enums.
namespace quicksdk
{
    public class OrderInfo
    {
        public string goodsID;
        public string goodsName;
        public string goodsDesc;
        public string quantifier;
        public string cpOrderID;
        public string callbackUrl;
        public string extrasParams;
        public double price;
        public double amount;
        public int count;
    }

    public class GameRoleInfo
    {
        public string serverName;
        public string serverID;
        public string gameRoleName;
        public string gameRoleID;
        public string gameRoleBalance;
        public string vipLevel;
        public string gameRoleLevel;
        public string partyName;
        public string roleCreateTime;
        public string gameRoleGender;
        public string gameRolePower;
        public string partyId;
        public string professionId;
        public string profession;
        public string partyRoleId;
        public string partyRoleName;
        public string friendlist;
    }

    public enum FuncType
    {
        QUICK_SDK_FUNC_TYPE_ENTER_BBS = 101,
        QUICK_SDK_FUNC_TYPE_ENTER_USER_CENTER = 102,
        QUICK_SDK_FUNC_TYPE_PAUSED_GAME = 107,
        QUICK_SDK_FUNC_TYPE_ENTER_CUSTOMER_CENTER = 108,
    }

    public enum ToolbarPlace
    {
        QUICK_SDK_TOOLBAR_BOT_LEFT = 5,
    }
}
