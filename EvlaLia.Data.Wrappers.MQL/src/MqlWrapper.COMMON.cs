namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Chart periods. Scripts pass the period as a raw int, so each value is the period's length in
    /// minutes, as in MQL4; 0 stands for the chart's own period.
    /// </summary>
    public enum ENUM_TIMEFRAMES
    {
        PERIOD_CURRENT = 0,
        PERIOD_M1 = 1,
        PERIOD_M2 = 2,
        PERIOD_M3 = 3,
        PERIOD_M4 = 4,
        PERIOD_M5 = 5,
        PERIOD_M6 = 6,
        PERIOD_M10 = 10,
        PERIOD_M12 = 12,
        PERIOD_M15 = 15,
        PERIOD_M20 = 20,
        PERIOD_M30 = 30,
        PERIOD_H1 = 60,
        PERIOD_H2 = 120,
        PERIOD_H3 = 180,
        PERIOD_H4 = 240,
        PERIOD_H6 = 360,
        PERIOD_H8 = 480,
        PERIOD_H12 = 720,
        PERIOD_D1 = 1440,
        PERIOD_W1 = 10080,
        PERIOD_MN1 = 43200,
    }

    /// <summary>
    /// Which order directions an expert may open. LongAndShort, the first member, is the default.
    /// </summary>
    public enum ExpertOrderTypes
    {
        LongAndShort = 0,
        LongOnly,
        ShortOnly,
        Disabled,
    }

    /// <summary>
    /// Day of the week, numbered from Sunday.
    /// </summary>
    public enum ENUM_DAY_OF_WEEK
    {
        SUNDAY = 0,
        MONDAY,
        TUESDAY,
        WEDNESDAY,
        THURSDAY,
        FRIDAY,
        SATURDAY,
    }

    /// <summary>
    /// Sorting direction of ArraySort.
    /// </summary>
    public enum ENUM_SORT_DIRECTION
    {
        MODE_ASCEND = 1,
        MODE_DESCEND = 2,
    }

    /// <summary>
    /// String properties of the running program.
    /// </summary>
    public enum ENUM_MQL_INFO_STRING
    {
        MQL_PROGRAM_NAME = 0,
        MQL_PROGRAM_PATH,
    }

    /// <summary>
    /// Methods of CryptEncode and CryptDecode.
    /// </summary>
    public enum ENUM_CRYPT_METHOD
    {
        CRYPT_BASE64 = 0,
        CRYPT_AES128 = 1,
        CRYPT_AES256 = 2,
        CRYPT_HASH_SHA1 = 4,
        CRYPT_HASH_SHA256 = 5,
        CRYPT_HASH_MD5 = 6,
        CRYPT_ARCH_ZIP = 7,
    }
}
