/*
 * Declares the identifiers for account queries, along with the stop-out mode and the trade mode.
 */
using System;
using EvlaLia.Data;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Wrappers.MQL.Functions;
using EvlaLia.Data.Wrappers.MQL.Chart;
using System.CodeDom.Compiler;
using System.CodeDom;
using EvlaLia.Data.Quotes;
using DotNetColorParser;
using DateTime = System.DateTime;

namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Members after the explicit 0 number upward in order, so ACCOUNT_MARGIN_FREE is 5.
    /// ACCOUNT_FREE_MARGIN (14) and ACCOUNT_FREEMARGIN (15) are different values.
    /// </summary>
    public enum ENUM_ACCOUNT_INFO_DOUBLE
    {
        ACCOUNT_BALANCE = 0,
        ACCOUNT_CREDIT,
        ACCOUNT_PROFIT,
        ACCOUNT_EQUITY,
        ACCOUNT_MARGIN,
        ACCOUNT_MARGIN_FREE,
        ACCOUNT_MARGIN_LEVEL,
        ACCOUNT_MARGIN_SO_CALL,
        ACCOUNT_MARGIN_SO_SO,
        ACCOUNT_MARGIN_INITIAL,
        ACCOUNT_MARGIN_MAINTENANCE,
        ACCOUNT_ASSETS,
        ACCOUNT_LIABILITIES,
        ACCOUNT_COMMISSION_BLOCKED,
        ACCOUNT_FREE_MARGIN,
        ACCOUNT_FREEMARGIN,
    }

    /// <summary>
    /// Values run from 0 to 6 in declaration order.
    /// </summary>
    public enum ENUM_ACCOUNT_INFO_INTEGER
    {
        ACCOUNT_LOGIN = 0,
        ACCOUNT_TRADE_MODE,
        ACCOUNT_LEVERAGE,
        ACCOUNT_LIMIT_ORDERS,
        ACCOUNT_MARGIN_SO_MODE,
        ACCOUNT_TRADE_ALLOWED,
        ACCOUNT_TRADE_EXPERT
    }

    /// <summary>
    /// Values run from 0 to 3 in declaration order.
    /// </summary>
    public enum ENUM_ACCOUNT_INFO_STRING
    {
        ACCOUNT_NAME = 0,
        ACCOUNT_SERVER,
        ACCOUNT_CURRENCY,
        ACCOUNT_COMPANY,
    }

    /// <summary>
    /// Percent is 0 and money is 1.
    /// </summary>
    public enum ENUM_ACCOUNT_STOPOUT_MODE
    {
        ACCOUNT_STOPOUT_MODE_PERCENT = 0,
        ACCOUNT_STOPOUT_MODE_MONEY
    }

    /// <summary>
    /// Values are 0 for demo, 1 for contest and 2 for real.
    /// </summary>
    public enum ENUM_ACCOUNT_TRADE_MODE
    {
        ACCOUNT_TRADE_MODE_DEMO = 0,
        ACCOUNT_TRADE_MODE_CONTEST,
        ACCOUNT_TRADE_MODE_REAL
    }
}
