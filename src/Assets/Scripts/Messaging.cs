using UnityEngine;

public class Messaging : MonoBehaviour
{
    /// <summary>
    /// 명세서 3.7.14 MessageLog: 메시지 로그 출력
    /// 매개변수: txt (출력할 로그 내용)
    /// </summary>
    public void MessageLog(string txt)
    {
        // Passes txt through unchanged; no null or empty check happens here.
        Log.Message(txt);
    }
}
