using UnityEngine;

using FRS = Cyvanix.Dornetro;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// 本体の可・不の状態を、対象物のアクティブの状態を同じにする設定をします。
	/// </summary>
	public class RelayFromEnabledToActive : MonoBehaviour
	{

		/// <summary>
		/// 対象物。
		/// </summary>
		public GameObject Target;

		/// <summary>
		/// 本体が可になったときに発生する。
		/// </summary>
		void OnEnable()
		{
			Target._(i => i.SetActive(true));
		}

		/// <summary>
		/// 本体が不可になったときに発生する。
		/// </summary>
		void OnDisable()
		{
			Target._(i => i.SetActive(false));
		}

	}
}
