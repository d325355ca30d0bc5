/*
 * Mirrors the record manager's state on a button. Start subscribes to the start and stop
 * listeners, which set a blue image with "Recording" while recording and a red image with "Record"
 * once stopped. Start relies on PadSceneGraph having already woken.
 */
using SamplerScripts.Record;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.PadScene
{
	public class RecordButton : MonoBehaviour
	{
		public Text InternalText;
		public Image InternalImage;

		private RecordManager _recordManager;

		private void Start()
		{
			_recordManager = PadSceneGraph.GetRecordManager();
			_recordManager.RecordStartListener += OnRecordStarted;
			_recordManager.RecordStopListener += OnRecordStopped;
		}

		private void OnRecordStarted()
		{
			InternalImage.color = Color.blue;
			InternalText.text = "Recording";
		}

		private void OnRecordStopped()
		{
			InternalImage.color = Color.red;
			InternalText.text = "Record";
		}
	}
}
