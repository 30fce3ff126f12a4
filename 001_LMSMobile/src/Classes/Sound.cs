/*
 * Plays a short feedback sound chosen by an enum value, using a new Android MediaPlayer for each
 * call. PlayCustomSound maps the enum value to a raw resource id and hands it to PlayAudioFile.
 * PlayAudioFile creates and starts the player and attaches a completion handler that releases the
 * player once playback ends. Each step catches its own exceptions and reports only the message
 * through WebService.SendErrorEmail, so a sound failure is reported rather than thrown to the
 * caller.
 */
using System;
using Android.App;
using Android.Media;

namespace LMSMobile.Classes
{
    public class Sound
    {
        public enum Type
        {
            Success,
            Warning,
            Mark,
            Flag,
            Error,
            ScanSuccuess
        }

        internal void PlayCustomSound(Type TypeOfSound)
        {
            try
            {
                var audiofilename = 0;

                switch (TypeOfSound)
                {
                    case Type.Flag:
                        audiofilename = Resource.Raw.flag_beeper;
                        break;
                    case Type.Mark:
                        audiofilename = Resource.Raw.marked_beeper;
                        break;
                    case Type.Error:
                        audiofilename = Resource.Raw.error;
                        break;
                    case Type.Warning:
                        audiofilename = Resource.Raw.warning;
                        break;
                    case Type.Success:
                        audiofilename = Resource.Raw.success;
                        break;
                    case Type.ScanSuccuess:
                        audiofilename = Resource.Raw.scan_beeper;
                        break;
                    default:
                        break;
                }

                PlayAudioFile(audiofilename);
            }
            catch (Exception ex)
            {
                WebService.SendErrorEmail("Sound crashed in xamarin app", ex.Message);
            }
        }

        void PlayAudioFile(int fileNameResource)
        {
            try
            {

                // Calls made in quick succession play over each other, since each call creates its
                // own player instead of reusing one.
                var player = MediaPlayer.Create(Application.Context, fileNameResource);
                player.Start();
                player.Completion += Player_Completion;
            }
            catch (Exception ex)
            {
                WebService.SendErrorEmail("ERROR running media player", ex.Message);
            }
        }

        void Player_Completion(object sender, EventArgs e)
        {
            try
            {
                var mp = sender as MediaPlayer;

                // Release frees the player's native resources once the sound has finished, and
                // this is the only place where a player from PlayAudioFile is released.
                mp.Release();
            }
            catch (Exception ex)
            {
                WebService.SendErrorEmail("ERROR releasing media player", ex.Message);
            }
        }
    }
}
