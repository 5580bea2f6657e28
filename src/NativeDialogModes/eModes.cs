/*
 * Dialog mode codes whose explicit hexadecimal values fix each member's integer as 0 and 1.
 */
namespace NativeDialogModes
{
  public enum eModes {
    WEBVIEW_DIALOG_MODE = 0x00000000,
    FAST_APP_SWITCH_SHARE_DIALOG = 0x00000001
  };
} // NativeDialogModes
