/*
 * Sends form POST requests. POST copies a string dictionary into a WWWForm and starts a coroutine
 * on this component. The coroutine sends the form to the endpoint and logs either the error or the
 * response text. The request completes over later frames, so POST returns before any reply arrives
 * and passes no result back to its caller.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

namespace EvsaVan
{
    public class NetSystem : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            GameSystem.instance.Log("[NetSystem Loaded]");
        }

        public void POST(Dictionary<string, string> formData, string endpoint, string token)
        {
            //take our data and convert it to a form wrapper
            WWWForm data = new WWWForm();
            foreach (KeyValuePair<string, string> entry in formData)
            {
                data.AddField(entry.Key, entry.Value.ToString());
            }

            // The coroutine belongs to this MonoBehaviour and stops if the component's object is
            // disabled or destroyed.
            StartCoroutine(POST_FORM(data, endpoint));
        }

        IEnumerator POST_FORM(WWWForm form, string endPoint)
        {

            Debug.Log("Posting data to: " + endPoint);

            // The using block disposes the request once it has finished and been logged.
            using (UnityWebRequest www = UnityWebRequest.Post(endPoint, form))
            {
                www.chunkedTransfer = false; //For this to properly set the 'Content-Length' Header'
                yield return www.SendWebRequest();

                // A network failure and an HTTP error status are handled the same way: only the
                // error text is logged.
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    Debug.Log(www.downloadHandler.text);
                }
            }
        }

    }

}
