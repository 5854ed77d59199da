// Scene 0's own start (what the loading scene does once its objects are awake): goes on to the sign-in
// scene behind the loading bar, then fades the loading screen out.
using UnityEngine;

namespace Host
{
    public class Boot : MonoBehaviour
    {
        void Start()
        {
            SWLoadManager.LoadLevel((int)Scenes.Authorisation, true, () => SWLoadManager.Hide());
        }
    }
}
