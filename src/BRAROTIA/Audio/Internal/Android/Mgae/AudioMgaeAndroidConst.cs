/*
 * Holds the Java package name for the Android audio engine.
 */
namespace BRAROTIA.Audio.Internal.Android.Mgae
{
  public static class AudioMgaeAndroidConst {
    public const string JavaPackageName = "com.brarotia.sdk.audioengine.musicgaming";
  }
}
