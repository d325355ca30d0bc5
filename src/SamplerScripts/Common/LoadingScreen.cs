/*
 * Loading screen that runs its loader animation only while shown, enabling the Animator on show
 * and disabling it on hide.
 */
using UnityEngine;

namespace SamplerScripts.Common
{
	public class LoadingScreen : ScreenBehaviour {

		[SerializeField]
		private Animator _loaderAnimator;
		protected override void OnScreenShown()
		{
			base.OnScreenShown();
			_loaderAnimator.enabled = true;
		}

		protected override void OnScreenHidden()
		{
			base.OnScreenHidden();
			_loaderAnimator.enabled = false;
		}
	}

}
