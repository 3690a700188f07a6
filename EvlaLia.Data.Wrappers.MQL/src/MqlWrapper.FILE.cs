namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Properties FileGetInteger reads, numbered from 0 in listed order like the other property
    /// enums. A file name reaches only the first five; an open handle reaches them all.
    /// </summary>
    public enum ENUM_FILE_PROPERTY_INTEGER
    {
        FILE_EXISTS = 0,
        FILE_CREATE_DATE,
        FILE_MODIFY_DATE,
        FILE_ACCESS_DATE,
        FILE_SIZE,
        FILE_POSITION,
        FILE_END,
        FILE_LINE_END,
    }

    /// <summary>
    /// Where FileSeek counts its offset from.
    /// </summary>
    public enum ENUM_FILE_POSITION
    {
        SEEK_SET = 0,
        SEEK_CUR = 1,
        SEEK_END = 2,
    }
}
