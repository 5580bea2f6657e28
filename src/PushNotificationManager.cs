using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that registers the device with GCM and sends device registrations and push requests to
/// the server as form posts.
/// </summary>
public class PushNotificationManager : MonoBehaviour
{
    public string m_pushNotifRequestURL = "http://203.0.113.10/leVampPush/android/leVampPushAndroid.php";
    public string m_databaseRegisterURL = "http://203.0.113.10/leVampPush/android/leVampDatabaseAddAndroid.php";

    private string appID = "YOUR_GCM_SENDER_ID";

    private string m_deviceToken;

    private static PushNotificationManager s_poSingleton = null;

    private bool m_addedToDatabase;
    private bool m_defaultingAddToDatabase;
    private bool m_hasInternetOnStart;
    private float m_secondsTimeout;
    private bool m_hasTimedOut;
    private float secondsPassed;
    private bool hasShownToken;

    //Returns the singleton instance of this class.
    public static PushNotificationManager poGetInstance()
    {
        return s_poSingleton;
    }

    private void Awake()
    {
        // Maintain singleton state
        if (s_poSingleton)
        {
            // A later instance returns with its flags at their defaults. m_hasInternetOnStart is
            // false, so its Update does nothing.
            return;
        }
        s_poSingleton = this;

        // Clear database flag
        m_addedToDatabase = false;
        m_defaultingAddToDatabase = false;
        // Connectivity is sampled only once here. Without it, Update never tries to add to the
        // database.
        m_hasInternetOnStart = FacebookManager.HasInternet();
        m_secondsTimeout = 0f;
        m_hasTimedOut = false;
        
        GCM.Initialize();

        GCM.SetErrorCallback((errorId) => 
        {
            UnityEngine.Debug.Log("Error!!! " + errorId);
        });

        GCM.SetMessageCallback((table) => 
        {
            UnityEngine.Debug.Log("Message!!! " + table);
            UnityEngine.Debug.Log("Received the message!");
        });

        GCM.SetRegisteredCallback((registrationId) => 
        {
            UnityEngine.Debug.Log("Registered!!! " + registrationId);

            // "NO_NAME" means no Facebook identity yet. Until one exists, registration does not
            // post.
            if(FacebookManager.GetUserFullName() != "NO_NAME" && FacebookManager.GetUserID() != "NO_NAME")
            {
                addToDatabase(
                      FacebookManager.GetUserID(),
                      FacebookManager.GetUserFullName()
                      );
            }
        });

        GCM.SetUnregisteredCallback((registrationId) => 
        {
            UnityEngine.Debug.Log("Unregistered!!! " + registrationId);
        });
        
        GCM.SetDeleteMessagesCallback((total) => 
        {
            UnityEngine.Debug.Log("DeleteMessages!!! " + total);
        });


        // With no internet at Awake, this class makes no registration request.
        registerForPushNotifs();
    }

    IEnumerator SendPushNotifs(string p_facebookID, string p_senderName, bool p_isGift)
    {
        WWWForm pushNotifForm = new WWWForm();

        // The message begins with a space. The sender's name goes in its own field.
        string msg = p_isGift ? " has sent you a gift!" : " has sent you a challenge!";
        string title = p_isGift ? "You have received a gift." : "You have received a challenge.";

        pushNotifForm.AddField("alertTitle", title);
        pushNotifForm.AddField("message", msg);
        pushNotifForm.AddField("facebookID", p_facebookID);
        pushNotifForm.AddField("senderName", p_senderName);

        // Post the push notification request to the server
        WWW pushNotifSend = new WWW(m_pushNotifRequestURL, pushNotifForm);

        // Wait for the results to come back
        yield return pushNotifSend;
        
        // If something goes wrong during the process, the page will output an error 
        // which will end up in the www.error property of the www object.
        if (pushNotifSend.error != null) 
        {
            print("There was an error sending the push notification: " + pushNotifSend.error);
        }

    }

    // Used to send a push notif about gift/challenge to recipient
    public void sendPushNotif(string p_facebookID, string p_senderName, bool p_isGift)
    {
        if (!FacebookManager.HasInternet())
        {
            return;
        }

        // A null registration id means the device is not registered, so nothing is sent.
        if (GCM.GetRegistrationId() == null)
        {
            return;
        }

        StartCoroutine(SendPushNotifs(p_facebookID, p_senderName, p_isGift));
    }

    IEnumerator AddToDatabase(string p_facebookID, string p_username)
    {
        WWWForm databaseAddForm = new WWWForm();
        databaseAddForm.AddField("deviceToken", GCM.GetRegistrationId());
        databaseAddForm.AddField("username", p_username);
        databaseAddForm.AddField("facebookID", p_facebookID);

        // Post the device registration to the server
        WWW databaseAdd = new WWW(m_databaseRegisterURL, databaseAddForm);

        // Wait for the results to come back
        yield return databaseAdd;
        
        // If something goes wrong during the process, the page will output an error 
        // which will end up in the www.error property of the www object.
        if (databaseAdd.error != null) 
        {
            print("There was an error adding to database: " + databaseAdd.error);
        }
    }

    // Used to add a user to the database when connecting with Facebook
    public void addToDatabase(string p_facebookID, string p_username)
    {
        if (!FacebookManager.HasInternet())
        {
            return;
        }
        UnityEngine.Debug.Log("Adding to database");

        // The post runs as a coroutine, so the log lines below are written before it has finished.
        StartCoroutine(AddToDatabase(p_facebookID, p_username));
        UnityEngine.Debug.Log("Added to database with device token: " + GCM.GetRegistrationId());
        DebugLogs.Log("Added to database with device token: " + GCM.GetRegistrationId());
    }

    // Used in the editor build to serve a sample device token
    public string getDeviceTokenString()
    {
        return "EditorTestToken";
    }

    private void registerForPushNotifs()
    {
        if (!FacebookManager.HasInternet())
        {
            return;
        }

        string[] senderIds = new string[] { appID };

        GCM.Register(senderIds);
    }

    // On update, we can check to see if we have the device token
    private void Update()
    {
        if (m_hasInternetOnStart && !m_hasTimedOut)
        {
            // m_addedToDatabase stops Update from posting the real identity more than once. The
            // registered callback posts on its own as well.
            if (!m_addedToDatabase && GCM.GetRegistrationId() != null && FacebookManager.GetUserFullName() != "NO_NAME" && FacebookManager.GetUserID() != "NO_NAME")
            {
                addToDatabase(
                      FacebookManager.GetUserID(),
                      FacebookManager.GetUserFullName()
                  );

                m_addedToDatabase = true;
                DebugLogs.Log("Added to database via Update with device id " + GCM.GetRegistrationId());
            }

            // Until the real identity is posted, a placeholder identity is posted once, as soon as
            // a registration id exists.
            if (!m_defaultingAddToDatabase && !m_addedToDatabase)
            {
                // Fall back to a placeholder Facebook account
                if (GCM.GetRegistrationId() != null)
                {
                    addToDatabase("FacebookID", "FacebookUser");
                    m_defaultingAddToDatabase = true;
                }

                // After about 45 seconds of Update time without a real post, Update stops all work
                // for good.
                if (m_secondsTimeout >= 45f)
                {
                    Debug.Log("Time Out");

                    m_hasTimedOut = true;
                }
                else
                {
                    // Time.deltaTime is scaled, so the timeout stands still while Time.timeScale
                    // is 0.
                    m_secondsTimeout += Time.deltaTime;
                }

            }
        }

    }
}
