/*
 * Holds one handler per server error kind, assigned in the inspector. On Start it hands each
 * handler to the JsonRpc singleton, so later RPC errors run these handlers. Each assigned handler
 * should sit under this object's transform. Start only logs an error when one does not, and it
 * still passes that handler on. If JsonRpc.instance is null at Start, nothing is handed over.
 */
using UnityEngine;

public class JsonRpcErrorPolicy : MonoBehaviour
{
    /// <summary>
    /// 不正なJsonフォーマット受信時の処理
    /// </summary>
    public JsonRpcErrorPolicyHandler InvaliteParamater;

    /// <summary>
    /// SQLエラー受信時の処理
    /// </summary>
    public JsonRpcErrorPolicyHandler DatabaseError;

    /// <summary>
    /// ユーザーが見つからないエラー受信時の処理
    /// </summary>
    public JsonRpcErrorPolicyHandler InvaliteUser;

    /// <summary>
    /// 暗号化処理エラー受信時の処理
    /// </summary>
    public JsonRpcErrorPolicyHandler MCryptError;

    /// <summary>
    /// アクティビティエラー受信時の処理
    /// </summary>
    public JsonRpcErrorPolicyHandler LastActivityError;

    /// <summary>
    /// セッション期限切れエラー受信時の処理
    /// </summary>
    public JsonRpcErrorPolicyHandler SessionTimeout;

    /// <summary>
    /// メンテナンス要求受信時の処理
    /// </summary>
    public JsonRpcErrorPolicyHandler Maintenance;

    /// <summary>
    /// 二重ログインエラー受信時の処理
    /// </summary>
    public JsonRpcErrorPolicyHandler DuplicateLogin;


    public JsonRpcErrorPolicyHandler MaintenanceLoginError;

    /// <summary>
    /// Null handlers are skipped, so empty slots pass without a log. IsChildOf is also true when
    /// the handler sits on this same object.
    /// </summary>
    private void Check(JsonRpcErrorPolicyHandler handler)
    {
        if (handler != null && !handler.transform.IsChildOf(this.transform))
        {
            Debug.LogError("Invalid Child Object");
        }
    }

    void Start()
    {
        Check(InvaliteParamater);
        Check(DatabaseError);
        Check(InvaliteUser);
        Check(MCryptError);
        Check(LastActivityError);
        Check(SessionTimeout);
        Check(Maintenance);
        Check(DuplicateLogin);
        Check(MaintenanceLoginError);

        // こいつのインスタンスが生成されると同時にJsonRPCにわたす
        // 手動破棄はNG
        if (JsonRpc.instance != null)
        {
            // Null slots are copied as well, replacing whatever JsonRpc held for that error kind.
            JsonRpc.instance.InvaliteParamater = this.InvaliteParamater;
            JsonRpc.instance.DatabaseError = this.DatabaseError;
            JsonRpc.instance.InvaliteUser = this.InvaliteUser;
            JsonRpc.instance.MCryptError = this.MCryptError;
            JsonRpc.instance.LastActivityError = this.LastActivityError;
            JsonRpc.instance.SessionTimeout = this.SessionTimeout;
            JsonRpc.instance.Maintenance = this.Maintenance;
            JsonRpc.instance.DuplicateLogin = this.DuplicateLogin;
            JsonRpc.instance.MaintenanceLoginError = this.MaintenanceLoginError;
        }
    }
}
