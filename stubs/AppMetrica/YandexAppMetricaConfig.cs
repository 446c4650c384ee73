// Stand-in for the AppMetrica SDK's YandexAppMetricaConfig (the analytics SDK is not here): the game only names the
// type in a handler signature and reads nothing from it.
public struct YandexAppMetricaConfig
{
}
