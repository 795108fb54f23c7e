/*
 * Holds a notification's id, title, message and fire time. SerializedString joins the four fields
 * with the ||| separator, with the time as DateTime ticks, and Base64-encodes the UTF-8 bytes of
 * that text.
 */
using UnityEngine;

public class LocalNotifications : MonoBehaviour
{
}

public class LocalNotificationTemplate
{
	private int _id;
	private string _title;
	private string _message;
	private System.DateTime _fireDate;
	private const string DATA_SPLITTER = "|||";

    public LocalNotificationTemplate(string data)
    {
        // Expects the joined text, not Base64. Output of SerializedString must be decoded before
        // it is passed here. The title and message must not contain the separator, or the later
        // fields shift.
        string[] dataSplit = data.Split(new string[] { DATA_SPLITTER }, System.StringSplitOptions.None);
        _id = System.Convert.ToInt32(dataSplit[0]);
        _title = dataSplit[1];
        _message = dataSplit[2];
        _fireDate = new System.DateTime(System.Convert.ToInt64(dataSplit[3]));
    }
	
	public LocalNotificationTemplate(int nId, string ttl, string msg, System.DateTime date)
	{
		_id = nId;
		_title = ttl;
		_message = msg;
		_fireDate = date;
	}

public int id { get {return _id;} }
public string title { get {return _title;} }
public string message { get {return _message;} }
public System.DateTime fireDate {get{return _fireDate;}}
public string SerializedString {get {return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(id + DATA_SPLITTER + title + DATA_SPLITTER + message + DATA_SPLITTER + _fireDate.Ticks));}}
/// <summary>
/// Compares against local time, so fireDate is read as a local time.
/// </summary>
public bool IsFired {get { return System.DateTime.Now.Ticks > _fireDate.Ticks;}}
}
