using UnityEngine;

/// <summary>
/// フィールドマネージャ基底クラス.
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class GameFieldManager<T> : SingletonMonoBehaviour<T>
    where T : MonoBehaviour
{
    /// <summary>
    /// データ復帰時のイベント
    /// </summary>
    /// <param name="data"></param>
    public virtual void OnRestoreData(PlayData data)
    {
    }

    /// <summary>
    /// データ書き出し時のイベント
    /// </summary>
    /// <param name="data"></param>
    public virtual void OnWriteData(PlayData data)
    {
    }
}
