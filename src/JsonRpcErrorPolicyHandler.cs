/*
 * Abstract base for error handlers. It gives JsonRpc a recovery flag, an optional extra packet, a
 * coroutine run with the error code, and a fall-through flag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// JSON RPCの通信時のエラーを拾ったときどうするかのポリシー指示基底クラス
/// 基本動作はJsonRpcErrorPolicyを使用して設定を行う
/// </summary>
public abstract class JsonRpcErrorPolicyHandler : MonoBehaviour
{

    public abstract bool autoRecovery();

    /// <summary>
    /// 通信リトライ処理時に汎用コマンドに加えて特殊なコマンド(場合によっては一個も)を発行したい場合はここで返す
    /// </summary>
    public abstract JsonRpcPacket ProtocolInjection();

    public abstract IEnumerator Execute(int code);
    public abstract bool errorFallThrough();
}
