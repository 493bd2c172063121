/*
 * Plain data holder for one channel's settings: public string and bool fields with no logic,
 * created empty by the parameterless constructor.
 */
namespace ixmedor
{
    public class ChannelConfig
    {
        public string sdkType;
        public string loginType;
        public string channelName;
        public bool isMainPack;
        public bool isSDKLogin;
        public bool isSDKPay;
        public string loginDescr;
        public string logoSpriteName;
        public string appleKey;

        public ChannelConfig()
        {
        }
    }
}
