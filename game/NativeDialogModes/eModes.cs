/*
 * Two native dialog modes: a web view dialog and a fast app switch share dialog.
 */
namespace NativeDialogModes {
    public enum eModes {
        WEBVIEW_DIALOG_MODE,
        FAST_APP_SWITCH_SHARE_DIALOG,
    }
}
