/*
 * Adds named one-shot clips to AudioService for the quiz and scan screens. Each public method
 * plays its clip at the world origin through AudioSource.PlayClipAtPoint unless MuteClick is set,
 * and InitService clears MuteClick once the base setup has run.
 */
using UnityEngine;

namespace Trigger.Service.ExploreTheForceAudioService
{
    public class ExploreTheForceAudioService : AudioService
    {
        [SerializeField] private AudioClip _answerEntryClip;
        [SerializeField] private AudioClip _arSuccessClip;
        [SerializeField] private AudioClip _revealDarksideClip;
        [SerializeField] private AudioClip _revealLightsideClip;
        [SerializeField] private AudioClip _backToSWAppSound;


        protected override void InitService()
        {
            base.InitService();
            // Set after base.InitService, so any value the base assigned is replaced.
            MuteClick = false;
        }

        public void PlayAnswerEntryClip()
        {
            PlaySound(_answerEntryClip);
        }

        public void PlayArSuccess()
        {
            PlaySound(_arSuccessClip);
        }

        public void PlayRevealDarkside()
        {
            PlaySound(_revealDarksideClip);
        }

        public void PlayRevealLightside()
        {
            PlaySound(_revealLightsideClip);
        }

        public void PlayBackToSWApp()
        {
            PlaySound(_backToSWAppSound);
        }

        private void PlaySound(AudioClip clip)
        {
            if (MuteClick) return;
            // PlayClipAtPoint creates a temporary source that removes itself when the clip ends,
            // so overlapping calls each play in full.
            AudioSource.PlayClipAtPoint(clip, Vector3.zero);
        }
    }
}
