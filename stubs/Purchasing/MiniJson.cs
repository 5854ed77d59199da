// Stand-in for Unity IAP's UnityEngine.Purchasing.MiniJSON namespace: AuthForm imports it and uses nothing from it.
namespace UnityEngine.Purchasing.MiniJSON
{
    public static class Json
    {
    }
}
