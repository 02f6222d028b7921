namespace BraviRo
{
    /// <summary>
    /// Flags of GetDCEx (Win32 DCX_ values).
    /// </summary>
    public enum DeviceContextValues : uint
    {
        LockWindowUpdate = 0x400
    }
}
