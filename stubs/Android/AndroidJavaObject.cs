// Stand-in for Unity's UnityEngine.AndroidJavaObject: the current activity of the sign-in plugin that FirebaseAuth calls.
// Init, UserSignIn and UserLogOut answer at once, as the plugin would through UnitySendMessage, by calling OnUserRead on the
// scene's FirebaseAuth component with "key=value" lines (msg, serverkey, provider, uid, name) for the one local user
// (UnityEngine.SocialPlatforms.Impl.LocalUser: SIGNIN_USER names it, SIGNIN_REFUSE / LocalUser.RefuseSignIn makes sign-in fail).
using System;
using System.Reflection;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private const string ReceiverType = "FirebaseAuth";
        private const string ReceiverMethod = "OnUserRead";
        private const int AnonymousProvider = 0;

        internal AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("[Android] activity." + methodName);
            switch (methodName)
            {
                case "Init":
                    SignIn((int)args[1]);
                    break;
                case "UserSignIn":
                    SignIn((int)args[0]);
                    break;
                case "UserLogOut":
                    // Logging out falls back to an anonymous user.
                    LocalUser.Instance.SignOut();
                    Answer("msg=\nserverkey=anonymous-key\nprovider=" + AnonymousProvider + "\nuid=anonymous\nname=Guest");
                    break;
                default:
                    Debug.Log("[Android] no such method: " + methodName);
                    break;
            }
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (fieldName == "currentActivity")
            {
                return (FieldType)(object)new AndroidJavaObject();
            }
            throw new ArgumentException("No static field " + fieldName);
        }

        private static void SignIn(int provider)
        {
            var user = LocalUser.Instance;
            if (!user.SignIn())
            {
                Answer("msg=" + LocalUser.RefusedMessage);
                return;
            }
            Answer("msg=\nserverkey=key-" + user.id + "\nprovider=" + provider + "\nuid=" + user.id + "\nname=" + user.userName);
        }

        /// <summary>
        /// What UnitySendMessage does: finds the receiver in the scene and calls its method with the text.
        /// </summary>
        private static void Answer(string text)
        {
            Type type = null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(ReceiverType);
                if (type != null) break;
            }
            var receiver = type == null ? null : Object.FindObjectOfType(type);
            if (receiver == null)
            {
                Debug.Log("[Android] SendMessage: no " + ReceiverType + " in the scene");
                return;
            }
            type.GetMethod(ReceiverMethod, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(receiver, BindingFlags.DoNotWrapExceptions, null, new object[] { text }, null);
        }
    }
}
