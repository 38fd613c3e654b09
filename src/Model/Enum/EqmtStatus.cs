namespace dralavel.Model.Enum
{
    /// <summary>
    /// 设备状态
    /// </summary>
    public enum EqmtStatus
    {
        /// <summary>停机</summary>
        Stopped = 0,

        /// <summary>运行</summary>
        Running = 1,

        /// <summary>重点停机 (M6490)</summary>
        KeyStop = 2,
    }
}
