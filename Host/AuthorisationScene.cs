// Scene 1 Authorisation: the sign-in screen (AuthForm with its provider selector, guest nick form and update
// form) and GameLoader, which connects to the game server at the address set here.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class SceneBuilders
    {
        public static void AuthorisationScene()
        {
            var canvas = Root("Canvas");
            var auth = Child<AuthForm>(canvas, "AuthForm");

            // The provider selector starts visible. The nickname form and the update form start
            // closed, so the screen first offers Play Games or Guest.
            var selector = Obj("Selector", auth);
            Label(selector.transform, "Title", "Sign in");
            Btn(selector.transform, "PlayGames", "Play Games", auth, "SelectProvider");
            Btn(selector.transform, "Guest", "Guest", auth, "SelectAnounimus");

            var form = Obj("Form", auth, false);
            Label(form.transform, "Title", "Nickname");
            // As the only input field built here, the listing lists it as InputField#0, set with
            // click InputField#0.set_text.
            auth.NickField = Child<InputField>(form.transform, "NickField");
            Btn(form.transform, "Random", "Random", auth, "SetRandomNick");
            Btn(form.transform, "Play", "Play", auth, "PlayClick");

            var update = Child<UpdateForm>(auth, "UpdateForm", false);
            update.formMessage = Label(update, "Message", string.Empty);
            // The update form's buttons call AuthForm, not UpdateForm.
            update.btnUpdate = Btn(update, "Update", "Update", auth, "UpdateClick").gameObject;
            update.btnLater = Btn(update, "Later", "Later", auth, "LaterClick").gameObject;

            auth.Selector = selector;
            auth.Form = form;
            auth.UpdateForm = update.gameObject;

            var loader = Add<GameLoader>(Obj("GameLoader"));
            loader.Ip = ServerIp;
            loader.Port = ServerPort;
            // The loader and the auth form reference each other, so both fields are set here.
            loader.Auth = auth;
            auth.Loader = loader;
        }
    }
}
