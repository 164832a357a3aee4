namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Chooses how joint physics is driven.
    /// </summary>
    public enum RagdollMode
	{
		/// <summary>
		/// なにもしない
		/// </summary>
		Pause,
		/// <summary>
		/// 装飾動作にしたがって、関節の物理演算を処理
		/// </summary>
		DecorativePhysics,
		/// <summary>
		/// モーションブレンドにしたがって、関節の物理演算を処理
		/// </summary>
		Ragdoll,
		/// <summary>
		/// オートマトンの状態に基づきながら、動作
		/// </summary>
		Automaton,
		/// <summary>
		/// 装飾動作の動作を行いながら、オートマトンの状態に基づいて付け足したり動作
		/// </summary>
		DecorativeAutomaton,
		/// <summary>
		/// 連続したモーションブレンドのリクエストをさばくようにしたり、オートマトンを動作
		/// </summary>
		RagdollAutomaton,
	}
}
