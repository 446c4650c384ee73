/*
 * Runs the startup gate before the Preloader scene. Start sets up the language, then
 * CheckPermissions requires external-storage write permission on Android API 23 and above, showing
 * an error window again until it is granted. ContinueStarting then shows the terms-of-use popup if
 * the terms are not yet accepted, and LoadPreloader switches scenes. A PlayerPrefs flag records a
 * permanent denial; after that, the window's button opens the app's settings page, and
 * OnApplicationPause checks again when the app resumes.
 */
using System;
using System.Collections.Generic;
using DeadMosquito.AndroidGoodies;
using SmartLocalization;
using UnityEngine;

public class ResourceFetcher : MonoBehaviour {
    private bool _obbIsLoading;
    private bool _needsCheckApplicationPause;
	// Use this for initialization
	void Start ()
    {
        LanguageHelper.InitLanguage();
        CheckPermissions(ContinueStarting);
    }
	
	// Update is called once per frame
	void Update ()
    {
        
    }
    
    private void OnApplicationPause(bool pauseStatus)
    {
       if (!pauseStatus && _needsCheckApplicationPause)
       {
           // The recheck runs only while the error window is still open, and the flag is cleared
           // only when that recheck actually starts.
           if (AGDeviceInfo.SDK_INT >= 23 && transform.Find("ErrorWindow").gameObject.activeSelf)
           {
               _needsCheckApplicationPause = false;
               CheckPermissions(ContinueStarting);
           }
       }
    }


    
    private void CheckPermissions(Action callback)
    {
        // Below API level 23 Android grants permissions at install time, so the callback runs at
        // once in the else branch.
        if(AGDeviceInfo.SDK_INT >= 23)
        {
            if ( AGPermissions.IsPermissionGranted(AGPermissions.WRITE_EXTERNAL_STORAGE))
            {
                callback();
            }
            else
            {
                // The button reads OK while the system dialog can still be shown, and shows a
                // settings caption once the denial is permanent.
                ShowErrorWindow(LanguageManager.Instance.GetTextValue("permissions_header"), 
                    LanguageManager.Instance.GetTextValue("permissions_storage_body"), 
                    PlayerPrefs.GetInt("DENIED_WRITE_EXTERNAL_STORAGE_PERMISSION",0) == 0 ? LanguageManager.Instance.GetTextValue("ok"): LanguageManager.Instance.GetTextValue("settings_header"),()=>
                {
                    if (PlayerPrefs.GetInt("DENIED_WRITE_EXTERNAL_STORAGE_PERMISSION",0) == 0)
                    {

                        AGPermissions.RequestPermissions(new[] {AGPermissions.WRITE_EXTERNAL_STORAGE},
                            (results) =>
                            {
                                // Every result calls CheckPermissions again: a grant leads to the
                                // callback, and a denial shows the error window again.
                                foreach (var r in results)
                                {
                                    if (r.Status == AGPermissions.PermissionStatus.Granted)
                                    {
                                        CheckPermissions(callback);
                                    }
                                    else if (r.Status == AGPermissions.PermissionStatus.Denied)
                                    {
                                        // A denial with no rationale to show means the system will
                                        // not show the dialog again, so the flag sends later
                                        // attempts to the settings page.
                                        if (!r.ShouldShowRequestPermissionRationale)
                                        {
                                            PlayerPrefs.SetInt("DENIED_WRITE_EXTERNAL_STORAGE_PERMISSION",1);
                                        }
                                
                                        CheckPermissions(callback);
                                    }
                                }
                            });
                    }
                    else
                    {
                        _needsCheckApplicationPause = true;
                        // The check resumes in OnApplicationPause when the user comes back from
                        // settings.
                        AGSettings.OpenApplicationDetailsSettings(AGDeviceInfo.GetApplicationPackage());
                    }
                });
            }
        }
        else
        {
            callback();
        }
    }

    private void ContinueStarting()
    {
        // Until the terms of use are accepted the start waits for the popup's Accept.
        if (PlayerPrefs.GetInt("terms") != 1)
        {
            var terms = transform.Find(MainGUI.WINDOW_TERMS_OF_USE).GetComponent<TermsOfUseWindow>();
            terms.onAccept = LoadPreloader;
            terms.gameObject.SetActive(true);
            return;
        }
        LoadPreloader();
    }

    private void ShowErrorWindow(string title, string body, string buttonCaption, Action action)
    {
        var wnd = transform.Find("ErrorWindow").GetComponent<ErrorWindow>();
        wnd.gameObject.SetActive(true);
        // The list order is title, body, then button caption, matching the arguments above.
        wnd.Init(new List<string>{title,body,buttonCaption},action);
    }

    private void LoadPreloader()
    {
        Debug.Log("Loading preloader");
        UnityEngine.SceneManagement.SceneManager.LoadScene("Preloader");
    }
}
