/*
 * Records analytics events. LogEvent takes the app, user and device guids from the shared
 * GameSystem, builds an Analytic stamped with a new guid and the local time, and serializes it to
 * JSON at construction. The event is appended to a local list and also queued on the game system's
 * message queue under the destination "AnalyticEvent".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvsaVan
{
    // ====================================
    [System.Serializable]
    public class AnalyticsSystem
    {
        // internal reference to game game system
        private GameSystem gameSystem;
        public List<Analytic> analyticEvents = new List<Analytic>();

        public AnalyticsSystem(GameSystem _gameSystem)
        {
            gameSystem = _gameSystem;
        }

        public void LogEvent(string logDescription, string logAction = "Manual Call")
        {
            // App, user and device are read from the game system at call time, so all three must
            // already be set before the first event is logged.
            Analytic analytic = new Analytic(
                gameSystem.app.guid,
                gameSystem.user.guid,
                gameSystem.device.guid,
                logAction,
                logDescription
            );

            // add to queue
            analyticEvents.Add(analytic);
            gameSystem.messageQueue.Add(analytic.json, "AnalyticEvent");
        }
    }

    [System.Serializable]
    public class Analytic
    {
        public string guid;
        public string application;
        public string user;
        public string device;
        public string action;
        public string data;
        public string timestamp;
        public string json;

        // ==========
        public Analytic(string _application, string _user, string _device, string _action, string _data)
        {
            application = _application;
            user = _user;
            device = _device;
            action = _action;
            data = _data;
            // Uses local time in the current culture's default format, so the layout of this
            // string depends on device settings.
            timestamp = System.DateTime.Now.ToString();
            guid = System.Guid.NewGuid().ToString();
            // ToJson runs after every other field is set, so the snapshot includes the guid and
            // timestamp. Later changes to the fields do not update json.
            json = JsonUtility.ToJson(this);
        }

    }
}
