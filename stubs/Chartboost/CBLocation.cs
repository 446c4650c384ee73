// Stand-in for the Chartboost SDK's ChartboostSDK.CBLocation (the ad service is not here): a named ad location.
namespace ChartboostSDK
{
    public class CBLocation
    {
        readonly string name;

        CBLocation(string name)
        {
            this.name = name;
        }

        public static CBLocation locationFromName(string name)
        {
            return new CBLocation(name);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
