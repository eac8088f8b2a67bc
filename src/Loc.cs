using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using UnityEngine.Networking;

public class Loc : MonoBehaviour
{

    // Our static instance
    private static Loc _instance;

    /// <summary>
    /// Unlike Instance, this never searches the scene or creates the object.
    /// </summary>
    public static bool isActive
    {
        get
        {
            return _instance != null;
        }
    }

    public static Loc Instance
    {
        get
        {
            if (_instance == null)
            {
                // An existing Loc in the scene is preferred over loading the prefab.
                _instance = FindObjectOfType(typeof(Loc)) as Loc;
                // No object is created during shutdown, so callers may get null then.
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject obj;
                    // Relies on the Global prefab carrying a Loc component. Otherwise _instance
                    // stays null.
                    obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<Loc>();
                }
            }
            return _instance;
        }
    }

    // Current language we are using
    private string CurrentLanguage = "en";

    // Our dictionary of all phrases
    private Dictionary<string, Dictionary<string, string>> Phrases = new Dictionary<string, Dictionary<string, string>>();

    // Called when Awake() is called
    void Awake()
    {
        // Created before loading starts, so Translate only falls back to the key until the file
        // finishes loading.
        Phrases["en"] = new Dictionary<string, string>();
        StartCoroutine(Load());
    }

    // Method that gets called and loads in the language file from the system
    IEnumerator Load()
    {
        // The yield is allowed here because this try has only a finally and no catch.
        try
        {
            // Our final URL that we want to load
            string fileLoc = "file://" + SystemsManager.Instance.DATA_FOLDER + "Localization/TranslationFile_en.properties";           

            // Create our UnityWebRequest
            UnityWebRequest uwr = UnityWebRequest.Get(fileLoc);

            // Send our request
            yield return uwr.SendWebRequest();

            // If we got an error, just print it out
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                // On failure the table stays empty and every lookup returns its key.
                Debug.Log(uwr.error);
            }
            else
            {
                // This holds each line we are reading
                string str = string.Empty;

                // Create our stream reader
                using (var sr = new StringReader(uwr.downloadHandler.text))
                {
                    // While our string is not null load up each line
                    while ((str = sr.ReadLine()) != null)
                    {
                        // Get the '=' spot
                        int spot = str.IndexOf('=');

                        // As long as we got one store it off
                        if (spot != -1)
                        {
                            // Add the parameter to our dictionary - Substring start at the beginning of the string and go to the '=' symbol, and Substring 2 will be start after the = symbol and is the full length of the string - that spot
                            Phrases["en"][str.Substring(0, spot)] = str.Substring(spot + 1);
                        }
                    }
                }
            }
        }
        finally { }
    }

    // Method that gets called to translate the text over
    public string Translate(string text)
    {
        // A missing key throws KeyNotFoundException, which is caught here and answered with the
        // key itself.
        try
        {
            // Try to see if we have our translation in the file
            return Phrases[CurrentLanguage][text];
        }
        catch(System.Exception)
        {
            // Log that we didn't find a translation
            Debug.LogError("We don't have a translation for [" + text + "] in the localization files");

            // If we don't have a translation just return the normal text
            return text;
        }       
    }

    // Method that gets called to translate the text over - special version that uses 1 parameter to replace text
    public string Translate(string text, string param0)
    {
        // {1} becomes empty, so a phrase that uses both slots still formats.
        return Translate(text, param0, string.Empty);
    }

    // Method that gets called to translate the text over - special version that uses 2 parameters to replace text
    public string Translate(string text, string param0, string param1)
    {
        // A phrase with a slot beyond {1} throws a FormatException. That is caught too, so it
        // returns the raw key rather than the phrase.
        try
        {
            // Try to see if we have our translation in the file
            return string.Format(Phrases[CurrentLanguage][text], param0, param1);
        }
        catch (System.Exception)
        {
            // Log that we didn't find a translation
            Debug.LogError("We don't have a translation for [" + text + "] in the localization files");

            // If we don't have a translation just return the normal text
            return text;
        }
    }
}
