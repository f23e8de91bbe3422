/*
 * Labeled on/off setting for one notification type.
 */
namespace Syroza.Selbevio.UI.Views
{
  using Syroza.Selbevio.Data.Updates;

  public struct PushNotificationSetting
  {
    public string Label;
    public bool Enabled;
    public NotificationType Type;
  }
}
