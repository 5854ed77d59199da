// Stand-in for Unity's UnityEngine.AndroidJavaClass: a Java class by name; its static "currentActivity" is the sign-in activity (AndroidJavaObject).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
