using UnityEngine;

public class LocalNotificationManager : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		CancelLocalNotification();
	}
	
	void OnApplicationPause(bool pause){
		if(pause){
			ShowNotif();
		}else{
			CancelLocalNotification();
		}
	}
	
	void OnApplicationQuit(){
		ShowNotif();
	}
	void ShowNotif(){
		int elapsedDays = 3;
		int time = 60*60*24 * elapsedDays;
		#if UNITY_IPHONE
		EtceteraBinding.cancelAllLocalNotifications();
	
		EtceteraBinding.scheduleLocalNotification(System.DateTime.Now.AddSeconds(time), "Come back and play!",10);
		#else
		EtceteraAndroid.cancelAllNotifications();
		EtceteraAndroid.scheduleNotification(time, "LeVamp", "Come back and play!", "Come back and play!","",0);
		#endif
		
	}
	void CancelLocalNotification(){
		#if UNITY_IPHONE
		EtceteraBinding.cancelAllLocalNotifications();
		#else
		EtceteraAndroid.cancelAllNotifications();
		#endif
		
	}
}
