namespace Jalsato.Service.Noraneco {
    /// <summary>
    /// Keep this order: each member's index plus one is the thousands digit of its
    /// NoranecoErrorCode values.
    /// </summary>
    public enum ErrorType {
        System,     // システム系
        Data,       // サーバーから受け取ったデータ関連
        Network,    // ネットワーク通信
        GLPayment,  // 課金
        GLModeration, // GREEフレンド間機能　GLF
        SDK,        // SDK
    }
}
