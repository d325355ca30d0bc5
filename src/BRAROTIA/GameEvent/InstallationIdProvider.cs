/*
 * Supplies a per-installation identifier. On the first construction with no file, it generates a
 * GUID and stores it as a binary file under the persistent data path; later constructions read
 * that value back. The value is read once in the constructor and cached.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace BRAROTIA.GameEvent
{
    public class InstallationIdProvider
    {
        private static readonly string InstallationIdFilePath = $"{Application.persistentDataPath}/game_event_iid.dat";
        
        private readonly string _installationId;

        internal InstallationIdProvider()
        {
            _installationId = GetOrGenerateInstallationId();
        }

        internal string GetInstallationId()
        {
            return _installationId;
        }

        private static string GetOrGenerateInstallationId()
        {
            if (File.Exists(InstallationIdFilePath))
            {
                using(FileStream file = File.OpenRead(InstallationIdFilePath))
                { 
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Only a string may be bound, so a file holding anything else makes
                    // Deserialize throw out of the constructor.
                    formatter.Binder = new RestrictedTypeBinder(typeof(string));
                    return (string)formatter.Deserialize(file);
                }
            }
            
            // The standard GUID text form: 36 characters including hyphens.
            string generatedId = System.Guid.NewGuid().ToString(); 
            
            using(FileStream file = File.Create(InstallationIdFilePath))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(file, generatedId);
            }
            
            return generatedId;
        }
    }
}
