/// <summary>
/// One entry of the notification feed: its kind, the in-game day it happened and its text.
/// </summary>
public class NotificationEvent
{
    public NotificationType Type;
    public int Day;
    public string Text;

    public NotificationEvent(NotificationType type, int day, string text)
    {
        Type = type;
        Day = day;
        Text = text;
    }
}
