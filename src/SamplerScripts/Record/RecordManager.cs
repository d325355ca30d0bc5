/*
 * Tracks whether recording is on and notifies subscribers of changes. Starting and stopping are
 * idempotent: StartRecord while already recording, or StopRecord while stopped, changes nothing
 * and raises no event, so each listener fires only on a real transition.
 */
using System;

namespace SamplerScripts.Record
{
    public class RecordManager
    {
        public event Action RecordStartListener;
        public event Action RecordStopListener;

        public bool IsRecording { get; private set; }

        public void StartRecord()
        {
            if (IsRecording)
            {
                return;
            }

            IsRecording = true;

            if (RecordStartListener != null)
            {
                RecordStartListener();
            }
        }

        public void StopRecord()
        {
            if (!IsRecording)
            {
                return;
            }

            IsRecording = false;

            if (RecordStopListener != null)
            {
                RecordStopListener();
            }
        }
    }
}
