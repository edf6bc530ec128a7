/// <summary>
/// エラーレベル
/// </summary>
public enum ErrorLevel
{
    /// <summary>
    /// Each level is a single bit so levels can be combined; All is 1 | 2 = 3.
    /// </summary>
    ErrorLevel_Message = 1 << 0, ///< メッセージ・警告レベル
    ErrorLevel_Error   = 1 << 1, ///< エラーレベル
    ErrorLevel_All     = ErrorLevel_Message | ErrorLevel_Error, ///< すべて
}
