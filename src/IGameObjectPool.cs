/*
 * Contract for a pool component: a settable prefab reference and an Init hook.
 */
using UnityEngine;

namespace Game.Pools
{
	public interface IGameObjectPool
	{
		GameObject Prefab { get; set; }

		void Init();
	}
}
