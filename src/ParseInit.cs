/*
 * Sets up Parse when the scene starts: a new GameObject gets a ParseInitializeBehaviour with the
 * app id and an empty .NET key, then ParseClient.Initialize runs with the same app id, an empty
 * Windows key and the server address.
 */
using UnityEngine;

using Parse;

/// <summary>
/// Represents Parse server initialization
/// </summary>
public class ParseInit : MonoBehaviour 
{
        void Start()
        {
            GameObject parseInitializeBehaviourObject = new GameObject("ParseInitializeBehaviour");

            ParseInitializeBehaviour parseInitializeBehavior = parseInitializeBehaviourObject.AddComponent<ParseInitializeBehaviour>();

            // Same value as the ApplicationId passed to ParseClient.Initialize below.
            parseInitializeBehavior.applicationID = "YOUR_PARSE_APP_ID";
            parseInitializeBehavior.dotnetKey ="";

            ParseClient.Initialize(new ParseClient.Configuration()
            {
                WindowsKey = "",
                ApplicationId = "YOUR_PARSE_APP_ID",
                Server = "https://parse.example/parse/"
            });
        }
     
}
