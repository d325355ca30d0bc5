/*
 * Saves and loads the list of events kept while offline, as one binary file under the persistent
 * data path. Every save replaces the whole file, and loading when no file exists yields an empty
 * list.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace BRAROTIA.GameEvent
{
    public class GameEventStorage
    {
        private static readonly string EventStorageFilePath = $"{Application.persistentDataPath}/event-storage-path-2" +
                                                              ".dat";

        public List<EventPayload> GetSavedEvents()
        {
            if (!File.Exists(EventStorageFilePath))
            {
                return new List<EventPayload>();
            }

            using(FileStream file = File.OpenRead(EventStorageFilePath))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Deserialization binds only the list, the payload type and its array. Any other
                // type in the file makes Deserialize throw, and that exception leaves this method.
                formatter.Binder = new RestrictedTypeBinder(
                    typeof(List<EventPayload>), typeof(EventPayload), typeof(EventPayload[]));
                return (List<EventPayload>)formatter.Deserialize(file);
            }
        }

        public void SaveEvents(List<EventPayload> events)
        {
            // File.Create truncates an existing file, so afterwards it holds exactly the list
            // passed in, including an empty one.
            using(FileStream file = File.Create(EventStorageFilePath))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(file, events);
            }
        }
    }
}
