/*
 * Plain data holders that the SDK fills for callbacks; UserInfo extends ErrorMsg, so a login
 * result also carries an error message.
 */
namespace quicksdk
{
    public class ErrorMsg
    {
        public string errMsg;
    }

    public class UserInfo : ErrorMsg
    {
        public string uid;
        public string userName;
        public string token;
    }

    public class PayResult
    {
        public string orderId;
        public string cpOrderId;
        public string extraParam;
    }
}
