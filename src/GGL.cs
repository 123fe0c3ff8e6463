/*
 * Turns GGL error codes into localized text by looking up the key "ggl_<code>" and falling back to
 * "ggl_0", and shows that text as a yellow toast; code 17100 gives empty text and no toast.
 */
using Jalsato.Service.Noraneco.Master;

public class GGL
{
    public static string GetGGLErrorString(int code)
    {
        string ret = string.Empty;

        if (code == 17100) // GUEST_LIMITED_ERROR = 17100
        {
            return ret;
        }

        string languageKey = "ggl_" + code;
        ret = MasterText.Localize(languageKey);

        // Localize returning the key itself means no entry exists, so code 123 without "ggl_123"
        // text gets the "ggl_0" text.
        if (ret == languageKey) //対応できないerror_keyにはエラーをフォールバックする
        {
            ret = MasterText.Localize("ggl_0");
        }

        return ret;
    }

    public static void ToastError(int code)
    {
        if (code == 17100) return;
        ToastError(GetGGLErrorString(code));
    }

    public static void ToastError(string message)
    {
        Toast.SharedInstance().PopupMessage(message, UnityEngine.Color.yellow);
    }
}
