/*
 * Base class for screens. A screen counts as showing when its own GameObject is active, and Show
 * and Hide set that flag.
 */
using UnityEngine;

namespace Game.Managers
{
	public class ScreenController : MonoBehaviour
	{
		public bool IsShowing
		{
			get
			{
				return gameObject.activeSelf;
			}
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
