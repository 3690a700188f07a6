/*
 * Declares a catalogue of callable functions that an expression layer can resolve by name. Every
 * entry is a public abstract method that takes one params object[] and returns a concrete type.
 * The static List property reads that set of signatures by reflection and yields name and
 * return-type pairs. A concrete subclass supplies the behaviour, but List reads only this base
 * type, so the catalogue follows the declarations here and not any implementation. The compiler
 * checks neither the number nor the types of arguments, so each override must count, cast and
 * validate p itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    /// <summary>
    /// Because the class is abstract, it cannot be instantiated. A subclass must override every
    /// member below or be abstract itself. Adding a declaration here therefore breaks every
    /// concrete implementation until each one overrides the new member, and it also adds a pair to
    /// List automatically.
    /// </summary>
    public abstract class MqlFunctionsDeclarations
    {
        /// <summary>
        /// Every member shares the params object[] p shape. A call with no arguments passes an
        /// empty array, so p.Length is 0. A call with a single null literal binds p itself to null.
        /// Overrides have to handle both cases before they index p[0].
        /// </summary>
        public abstract string ErrorDescription( params object[] p );
        /// <summary>
        /// Declared as string, so List reports typeof(string) for this entry, the same as for
        /// ErrorDescription. A caller that relies on the reported Type can treat the result as text
        /// without converting it.
        /// </summary>
        public abstract string SpeechText( params object[] p );

        /// <summary>
        /// The gui* actions return int rather than void. No declaration in this class returns void,
        /// so List never reports typeof(void) for any entry, and every call yields a value an
        /// expression can use.
        /// </summary>
        public abstract int guiAddMenu( params object[] p );
        public abstract int guiRemoveAll( params object[] p );
        public abstract int guiSetMenuTextColor( params object[] p );
        public abstract int guiSetMenuBgColor( params object[] p );
        /// <summary>
        /// guiIsMenuClicked is the only gui* member typed bool; the other gui* members return int.
        /// A caller that picks a conversion by the Type in List must therefore branch on this one.
        /// </summary>
        public abstract bool guiIsMenuClicked( params object[] p );
        public abstract int guiChangeSymbol(params object[] p);
        public abstract int guiCleanup(params object[] p);

        /// <summary>
        /// Colours are typed int here and in ConvertToColor and StringToColor, but ColorToARGB
        /// returns uint. The two colour-related Types therefore differ in List, and a caller that
        /// matches on Type has to accept both.
        /// </summary>
        public abstract int RGB( params object[] p );
        /// <summary>
        /// Typed bool, so a comparison of two doubles reaches callers as a truth value rather than
        /// as a signed difference. List reports typeof(bool) for it.
        /// </summary>
        public abstract bool CompareDoubles( params object[] p );


        /// <summary>
        /// Typed object, so List reports System.Object and gives no element type or rank. Callers
        /// must inspect the runtime value. The MT5 terminal-info and Copy* members are also typed
        /// object.
        /// </summary>
        public abstract object GetMqlArray( params object[] p );
        /// <summary>
        /// Each ConvertTo* member fixes one target type in its declared return, which gives List a
        /// distinct Type for each conversion. For example, ConvertToString yields typeof(string)
        /// and ConvertToUInt yields typeof(uint).
        /// </summary>
        public abstract string ConvertToString( params object[] p );
        public abstract int ConvertToInt( params object[] p );
        public abstract uint ConvertToUInt( params object[] p );
        public abstract double ConvertToDouble( params object[] p );
        public abstract long ConvertToLong( params object[] p );
        /// <summary>
        /// ConvertToChar is the only member in the class declared to return char, so it is the only
        /// entry for which List reports typeof(char).
        /// </summary>
        public abstract char ConvertToChar( params object[] p );
        public abstract bool ConvertToBoolean( params object[] p );
        public abstract int ConvertToColor( params object[] p );
        /// <summary>
        /// Date and time values are typed long here, as they are in TimeCurrent, iTime, StrToTime
        /// and OrderOpenTime. An expression that mixes these entries therefore sees a single
        /// integer Type for time values.
        /// </summary>
        public abstract long ConvertToDateTime( params object[] p );
        public abstract string[] ConvertToStringArray( params object[] p );
        /// <summary>
        /// Returns a rank-2 string array, whose Type in List is string[,]. This differs from the
        /// single-dimension string[] of ConvertToStringArray, so code that compares Types must not
        /// treat the two as the same.
        /// </summary>
        public abstract string[,] ConvertToStringArray2( params object[] p );

        // Average indicators
        public abstract double SimpleMA( params object[] p );
        /// <summary>
        /// SimpleMAOnBuffer returns int, while LinearWeightedMAOnBuffer, ExponentialMAOnBuffer and
        /// SmoothedMAOnBuffer return double. The OnBuffer variants therefore do not share one
        /// result Type in List, although SimpleMA and the other plain averages are all double.
        /// </summary>
        public abstract int SimpleMAOnBuffer( params object[] p );
        public abstract double ExponentialMA( params object[] p );
        public abstract double SmoothedMA(params object[] p);
        public abstract double LinearWeightedMA( params object[] p );
        public abstract double LinearWeightedMAOnBuffer( params object[] p );
        public abstract double ExponentialMAOnBuffer( params object[] p );
        public abstract double SmoothedMAOnBuffer( params object[] p );

        // Standard library functions
        public abstract double AccountBalance( params object[] p );
        /// <summary>
        /// The Account* members split their return types by kind of value. Balance, Credit, Equity,
        /// FreeMargin, Margin and Profit are double. Company, Currency, Name and Server are string.
        /// Leverage, Number and the StopOut members are int. AccountInfoInteger returns long.
        /// </summary>
        public abstract string AccountCompany( params object[] p );
        public abstract double AccountCredit( params object[] p );
        public abstract string AccountCurrency( params object[] p );
        public abstract double AccountEquity( params object[] p );
        public abstract double AccountFreeMargin( params object[] p );
        public abstract double AccountFreeMarginCheck( params object[] p );
        /// <summary>
        /// AccountFreeMarginMode is declared double, not int like the StopOut mode. List reports it
        /// with the same Type as the margin amounts around it.
        /// </summary>
        public abstract double AccountFreeMarginMode( params object[] p );
        public abstract double AccountInfoDouble( params object[] p );
        public abstract long AccountInfoInteger( params object[] p );
        public abstract string AccountInfoString( params object[] p );
        public abstract int AccountLeverage( params object[] p );
        public abstract double AccountMargin( params object[] p );
        public abstract string AccountName( params object[] p );
        public abstract int AccountNumber( params object[] p );
        public abstract double AccountProfit( params object[] p );
        public abstract string AccountServer( params object[] p );
        public abstract int AccountStopoutLevel( params object[] p );
        public abstract int AccountStopoutMode( params object[] p );
        /// <summary>
        /// Lower-case names such as acos, asin, atan, ceil, cos, exp, fabs, floor, log, pow, round,
        /// sin, sqrt and tan are separate members from the Math* entries. Reflection yields each
        /// under its own exact-case name, so acos and MathArccos are two keys, and each needs its
        /// own override.
        /// </summary>
        public abstract double acos( params object[] p );
        /// <summary>
        /// Alert returns int, like Print, Comment and Sleep. Actions that produce no data still
        /// give every List entry a non-void Type.
        /// </summary>
        public abstract int Alert( params object[] p );
        public abstract int ArrayBsearch( params object[] p );
        public abstract int ArrayCompare( params object[] p );

        /// <summary>
        /// Among the Array* members, the copy, size, range, search and fill operations return int.
        /// ArrayGetAsSeries, ArrayIsDynamic, ArrayIsSeries, ArraySetAsSeries and ArraySort return
        /// bool. The array being acted on has to arrive through p like any other argument.
        /// </summary>
        public abstract int ArrayCopy( params object[] p );
        public abstract int ArrayCopyRates( params object[] p );
        public abstract int ArrayCopySeries( params object[] p );

        public abstract int ArrayDimension( params object[] p );
        public abstract int ArrayFill( params object[] p );
        public abstract int ArrayFree( params object[] p );
        public abstract bool ArrayGetAsSeries( params object[] p );
        public abstract int ArrayInitialize( params object[] p );
        public abstract bool ArrayIsDynamic( params object[] p );
        public abstract bool ArrayIsSeries( params object[] p );
        public abstract int ArrayMaximum( params object[] p );
        public abstract int ArrayMinimum( params object[] p );
        public abstract int ArrayRange( params object[] p );
        public abstract int ArrayResize( params object[] p );
        public abstract bool ArraySetAsSeries( params object[] p );
        public abstract int ArraySize( params object[] p );
        public abstract bool ArraySort( params object[] p );
        public abstract double asin( params object[] p );
        public abstract double atan( params object[] p );
        /// <summary>
        /// Bars and BarsCalculated return int, as do iBars and BarsPerWindow further down. Each is
        /// a separate abstract member with its own entry in List.
        /// </summary>
        public abstract int Bars( params object[] p );
        public abstract int BarsCalculated( params object[] p );
        // CALENDAR FUNCTIONS BEGIN
        public abstract bool CalendarCountryById( params object[] p );
        public abstract bool CalendarEventById( params object[] p );
        public abstract bool CalendarValueById( params object[] p );
        public abstract int CalendarCountries( params object[] p );
        public abstract int CalendarEventByCountry( params object[] p );
        public abstract int CalendarEventByCurrency( params object[] p );
        public abstract bool CalendarValueHistoryByEvent( params object[] p );
        public abstract bool CalendarValueHistory( params object[] p );
        public abstract int CalendarValueLastByEvent( params object[] p );
        public abstract int CalendarValueLast( params object[] p );
        // CALENDAR FUNCTIONS END
        public abstract double ceil( params object[] p );
        /// <summary>
        /// CharArrayToString, ShortArrayToString and ShortToString all return string. The arrays
        /// they take still pass through p as object, so the override must cast each element.
        /// </summary>
        public abstract string CharArrayToString( params object[] p );
        public abstract bool ChartApplyTemplate( params object[] p );
        public abstract bool ChartClose( params object[] p );
        /// <summary>
        /// ChartFirst, ChartID, ChartNext, ChartOpen, ChartGetInteger and ChartTimeOnDropped are
        /// typed long. ChartPeriod, ChartWindowFind, ChartIndicatorGet and the X and Y drop
        /// coordinates are int. The setters are bool.
        /// </summary>
        public abstract long ChartFirst( params object[] p );
        public abstract double ChartGetDouble( params object[] p );
        public abstract long ChartGetInteger( params object[] p );
        public abstract string ChartGetString( params object[] p );
        public abstract long ChartID( params object[] p );
        public abstract bool ChartIndicatorAdd( params object[] p );
        public abstract bool ChartIndicatorDelete( params object[] p );
        public abstract int ChartIndicatorGet( params object[] p );
        public abstract string ChartIndicatorName( params object[] p );
        public abstract int ChartIndicatorsTotal( params object[] p );
        public abstract bool ChartNavigate( params object[] p );
        public abstract long ChartNext( params object[] p );
        public abstract long ChartOpen( params object[] p );
        /// <summary>
        /// CharToStr and CharToString both return string but are separate abstract members. Each
        /// needs its own override and appears as its own key in List. DoubleToStr and
        /// DoubleToString, and TimeToStr and TimeToString, follow the same pattern.
        /// </summary>
        public abstract string CharToStr( params object[] p );
        public abstract string CharToString( params object[] p );
        public abstract int ChartPeriod( params object[] p );
        public abstract double ChartPriceOnDropped( params object[] p );
        public abstract int ChartRedraw( params object[] p );
        public abstract bool ChartSaveTemplate( params object[] p );
        public abstract bool ChartScreenShot( params object[] p );
        public abstract bool ChartSetDouble( params object[] p );
        public abstract bool ChartSetInteger( params object[] p );
        public abstract bool ChartSetString( params object[] p );
        public abstract bool ChartSetSymbolPeriod( params object[] p );
        public abstract string ChartSymbol( params object[] p );
        public abstract long ChartTimeOnDropped( params object[] p );
        public abstract bool ChartTimePriceToXY( params object[] p );
        public abstract int ChartWindowFind( params object[] p );
        public abstract int ChartWindowOnDropped( params object[] p );
        public abstract int ChartXOnDropped( params object[] p );
        public abstract bool ChartXYToTimePrice( params object[] p );
        public abstract int ChartYOnDropped( params object[] p );
        public abstract int CheckPointer( params object[] p );
        // OPENCL FUNCTIONS BEGIN
        public abstract int CLBufferCreate(params object[] p);
        public abstract int CLBufferFree(params object[] p);
        public abstract uint CLBufferRead(params object[] p);
        public abstract uint CLBufferWrite(params object[] p);
        public abstract int CLContextCreate(params object[] p);
        public abstract int CLContextFree(params object[] p);
        public abstract bool CLExecute(params object[] p);
        public abstract bool CLGetDeviceInfo(params object[] p);
        public abstract long CLGetInfoInteger(params object[] p);
        public abstract int CLHandleType(params object[] p);
        public abstract int CLKernelCreate(params object[] p);
        public abstract int CLKernelFree(params object[] p);
        public abstract int CLProgramCreate(params object[] p);
        public abstract int CLProgramFree(params object[] p);
        public abstract bool CLSetKernelArg(params object[] p);
        public abstract bool CLSetKernelArgMem(params object[] p);
        // OPENCL FUNCTIONS END
        public abstract uint ColorToARGB( params object[] p );
        public abstract string ColorToString( params object[] p );
        public abstract int Comment( params object[] p );
        /// <summary>
        /// Every Copy* member returns int, so List reports one Type for the whole group.
        /// </summary>
        public abstract int CopyClose( params object[] p );
        public abstract int CopyHigh( params object[] p );
        public abstract int CopyLow( params object[] p );
        public abstract int CopyOpen( params object[] p );
        public abstract int CopyRates( params object[] p );
        public abstract int CopyRealVolume( params object[] p );
        public abstract int CopySpread( params object[] p );
        public abstract int CopyTicks( params object[] p );
        public abstract int CopyTickVolume( params object[] p );
        public abstract int CopyTime( params object[] p );
        public abstract double cos( params object[] p );
        // CRYPT FUNCTIONS BEGIN
        public abstract int CryptDecode( params object[] p );
        public abstract int CryptEncode( params object[] p );
        // CRYPT FUNCTIONS END
        // CUSTOM SYMBOLS BEGIN
        public abstract bool CustomSymbolCreate( params object[] p );
        public abstract bool CustomSymbolDelete( params object[] p );
        public abstract bool CustomSymbolSetInteger( params object[] p );
        public abstract bool CustomSymbolSetDouble( params object[] p );
        public abstract bool CustomSymbolSetString( params object[] p );
        public abstract bool CustomSymbolSetMarginRate( params object[] p );
        public abstract bool CustomSymbolSetSessionQuote( params object[] p );
        public abstract bool CustomSymbolSetSessionTrade( params object[] p );
        public abstract int CustomRatesDelete( params object[] p );
        public abstract int CustomRatesReplace( params object[] p );
        public abstract int CustomRatesUpdate( params object[] p );
        public abstract int CustomTicksAdd( params object[] p );
        public abstract int CustomTicksDelete( params object[] p );
        public abstract int CustomTicksReplace( params object[] p );
        public abstract int CustomBookAdd( params object[] p );
        // CUSTOM SYMBOLS END
        public abstract int Day( params object[] p );
        public abstract int DayOfWeek( params object[] p );
        public abstract int DayOfYear( params object[] p );
        public abstract int DebugBreak( params object[] p );
        public abstract int Digits( params object[] p );
        public abstract string DoubleToStr( params object[] p );
        public abstract string DoubleToString( params object[] p );
        public abstract string EnumToString( params object[] p );
        public abstract bool EventChartCustom( params object[] p );
        public abstract int EventKillTimer( params object[] p );
        /// <summary>
        /// EventSetMillisecondTimer and EventSetTimer are bool, while EventKillTimer returns int.
        /// EventChartCustom is also bool.
        /// </summary>
        public abstract bool EventSetMillisecondTimer( params object[] p );
        public abstract bool EventSetTimer( params object[] p );
        public abstract double exp( params object[] p );

        // EXPERT FUNCTIONS BEGIN
        public abstract int ExpertRemove( params object[] p );
        // EXPERT FUNCTIONS END

        public abstract double fabs( params object[] p );
        /// <summary>
        /// FileSize and FileTell are ulong. The FileWrite* members and FileReadArray and
        /// FileReadStruct are uint. FileOpen and FileOpenHistory are int, and FileFindFirst and
        /// FileGetInteger are long.
        /// </summary>
        public abstract int FileClose( params object[] p );
        public abstract bool FileCopy( params object[] p );
        public abstract bool FileDelete( params object[] p );
        public abstract int FileFindClose( params object[] p );
        public abstract long FileFindFirst( params object[] p );
        public abstract bool FileFindNext( params object[] p );
        public abstract int FileFlush( params object[] p );
        public abstract long FileGetInteger( params object[] p );
        public abstract bool FileIsEnding( params object[] p );
        public abstract bool FileIsExist( params object[] p );
        public abstract bool FileIsLineEnding( params object[] p );
        public abstract bool FileMove( params object[] p );
        public abstract int FileOpen( params object[] p );
        public abstract int FileOpenHistory( params object[] p );
        public abstract uint FileReadArray( params object[] p );
        public abstract bool FileReadBool( params object[] p );
        public abstract long FileReadDatetime( params object[] p );
        public abstract double FileReadDouble( params object[] p );
        /// <summary>
        /// FileReadFloat is the only member in the class declared to return float. FileReadDouble
        /// and FileReadNumber return double, and FileReadDatetime returns long.
        /// </summary>
        public abstract float FileReadFloat( params object[] p );
        public abstract int FileReadInteger( params object[] p );
        public abstract long FileReadLong( params object[] p );
        public abstract double FileReadNumber( params object[] p );
        public abstract string FileReadString( params object[] p );
        public abstract uint FileReadStruct( params object[] p );
        public abstract bool FileSeek( params object[] p );
        public abstract ulong FileSize( params object[] p );
        public abstract ulong FileTell( params object[] p );
        public abstract uint FileWrite( params object[] p );
        public abstract uint FileWriteArray( params object[] p );
        public abstract uint FileWriteDouble( params object[] p );
        public abstract uint FileWriteFloat( params object[] p );
        public abstract uint FileWriteInteger( params object[] p );
        public abstract uint FileWriteLong( params object[] p );
        public abstract uint FileWriteString( params object[] p );
        public abstract uint FileWriteStruct( params object[] p );
        /// <summary>
        /// floor, fmax, fmin and fmod return double. They sit apart from MathFloor, MathMax,
        /// MathMin and MathMod, which are separate members with their own overrides.
        /// </summary>
        public abstract double floor( params object[] p );
        public abstract double fmax( params object[] p );
        public abstract double fmin( params object[] p );
        public abstract double fmod( params object[] p );
        public abstract bool FolderClean( params object[] p );
        public abstract bool FolderCreate( params object[] p );
        public abstract bool FolderDelete( params object[] p );
        // FRAME FUNCTIONS BEGIN
        public abstract bool FrameAdd( params object[] p );
        public abstract bool FrameFilter( params object[] p );
        public abstract bool FrameFirst( params object[] p );
        public abstract bool FrameInputs( params object[] p );
        public abstract bool FrameNext( params object[] p );
        // FRAME FUNCTIONS END
        public abstract int GetLastError( params object[] p );
        public abstract int GetPointer( params object[] p );
        /// <summary>
        /// GetTickCount is declared uint, unlike the long of TimeCurrent and TimeLocal.
        /// </summary>
        public abstract uint GetTickCount( params object[] p );
        // GLOBAL VARIABLES BEGIN
        public abstract bool GlobalVariableCheck( params object[] p );
        public abstract bool GlobalVariableDel( params object[] p );
        public abstract double GlobalVariableGet( params object[] p );
        public abstract string GlobalVariableName( params object[] p );
        public abstract int GlobalVariablesDeleteAll( params object[] p );
        public abstract long GlobalVariableSet( params object[] p );
        public abstract bool GlobalVariableSetOnCondition( params object[] p );
        public abstract int GlobalVariablesFlush( params object[] p );
        public abstract int GlobalVariablesTotal( params object[] p );
        public abstract bool GlobalVariableTemp( params object[] p );
        public abstract long GlobalVariableTime( params object[] p );
        // GLOBAL VARIABLES END
        public abstract int HideTestIndicators( params object[] p );
        public abstract double HistoryDealGetDouble( params object[] p );
        public abstract long HistoryDealGetInteger( params object[] p );
        public abstract string HistoryDealGetString( params object[] p );
        /// <summary>
        /// HistoryDealGetTicket, HistoryOrderGetTicket and PositionGetTicket are ulong.
        /// OrderGetTicket is uint and OrderTicket is int. List reports each as declared, so code
        /// that maps tickets across these entries sees three integer widths.
        /// </summary>
        public abstract ulong HistoryDealGetTicket( params object[] p );
        public abstract bool HistoryDealSelect( params object[] p );
        public abstract int HistoryDealsTotal( params object[] p );
        public abstract double HistoryOrderGetDouble( params object[] p );
        public abstract long HistoryOrderGetInteger( params object[] p );
        public abstract string HistoryOrderGetString( params object[] p );
        public abstract ulong HistoryOrderGetTicket( params object[] p );
        public abstract bool HistoryOrderSelect( params object[] p );
        public abstract int HistoryOrdersTotal( params object[] p );
        public abstract bool HistorySelect( params object[] p );
        public abstract bool HistorySelectByPosition( params object[] p );
        public abstract int Hour( params object[] p );
        /// <summary>
        /// The i-prefixed indicator members are not uniform. Most return double. iADXWilder, iAMA,
        /// iChaikin, iDEMA, iFrAMA, iTEMA, iTriX, iVIDyA and iVolumes return int. iTime and iVolume
        /// return long, and iBars, iBarShift, iHighest and iLowest return int.
        /// </summary>
        public abstract double iAC( params object[] p );
        public abstract double iAD( params object[] p );
        public abstract double iADX( params object[] p );
        public abstract int iADXWilder( params object[] p );
        public abstract double iAlligator( params object[] p );
        public abstract int iAMA( params object[] p );
        public abstract double iAO( params object[] p );
        public abstract double iATR( params object[] p );
        public abstract double iBands( params object[] p );
        /// <summary>
        /// The OnArray variants, such as iBandsOnArray, iCCIOnArray, iMAOnArray and iRSIOnArray,
        /// all return double. The array they read still travels in p as object.
        /// </summary>
        public abstract double iBandsOnArray( params object[] p );
        public abstract int iBars( params object[] p );
        public abstract int iBarShift( params object[] p );
        public abstract double iBearsPower( params object[] p );
        public abstract double iBullsPower( params object[] p );
        public abstract double iBWMFI( params object[] p );
        public abstract double iCCI( params object[] p );
        public abstract double iCCIOnArray( params object[] p );
        public abstract int iChaikin( params object[] p );
        public abstract double iClose( params object[] p );
        public abstract double iCustom( params object[] p );
        public abstract int iDEMA( params object[] p );
        public abstract double iDeMarker( params object[] p );
        public abstract double iEnvelopes( params object[] p );
        public abstract double iEnvelopesOnArray( params object[] p );
        public abstract double iForce( params object[] p );
        public abstract double iFractals( params object[] p );
        public abstract int iFrAMA( params object[] p );
        public abstract double iGator( params object[] p );
        public abstract double iHigh( params object[] p );
        public abstract int iHighest( params object[] p );
        public abstract double iIchimoku( params object[] p );
        public abstract double iLow( params object[] p );
        public abstract int iLowest( params object[] p );
        public abstract double iMA( params object[] p );
        public abstract double iMACD( params object[] p );
        public abstract double iMAOnArray( params object[] p );
        public abstract double iMFI( params object[] p );
        public abstract double iMomentum( params object[] p );
        public abstract double iMomentumOnArray( params object[] p );
        /// <summary>
        /// IndicatorBuffers is typed bool, while IndicatorCounted, IndicatorCreate,
        /// IndicatorDigits, IndicatorParameters and IndicatorShortName are int. IndicatorRelease
        /// and the IndicatorSet* members are bool.
        /// </summary>
        public abstract bool IndicatorBuffers( params object[] p );
        public abstract int IndicatorCreate( params object[] p );
        public abstract int IndicatorCounted( params object[] p );
        public abstract int IndicatorDigits( params object[] p );
        public abstract int IndicatorParameters( params object[] p );
        public abstract bool IndicatorRelease( params object[] p );
        public abstract bool IndicatorSetDouble( params object[] p );
        public abstract bool IndicatorSetInteger( params object[] p );
        public abstract bool IndicatorSetString( params object[] p );
        public abstract int IndicatorShortName( params object[] p );
        /// <summary>
        /// IntegerToString returns string. It is the string counterpart of StringToInteger, which
        /// returns long.
        /// </summary>
        public abstract string IntegerToString( params object[] p );
        public abstract double iOBV( params object[] p );
        public abstract double iOpen( params object[] p );
        public abstract double iOsMA( params object[] p );
        public abstract double iRSI( params object[] p );
        public abstract double iRSIOnArray( params object[] p );
        public abstract double iRVI( params object[] p );
        public abstract double iSAR( params object[] p );
        /// <summary>
        /// Every Is* query from IsConnected to IsVisualMode returns bool. WindowIsVisible, further
        /// down, returns int instead.
        /// </summary>
        public abstract bool IsConnected( params object[] p );
        public abstract bool IsDemo( params object[] p );
        public abstract bool IsDllsAllowed( params object[] p );
        public abstract bool IsExpertEnabled( params object[] p );
        public abstract bool IsLibrariesAllowed( params object[] p );
        public abstract bool IsOptimization( params object[] p );
        public abstract bool IsStopped( params object[] p );
        public abstract double iStdDev( params object[] p );
        public abstract double iStdDevOnArray( params object[] p );
        public abstract bool IsTesting( params object[] p );
        public abstract double iStochastic( params object[] p );
        public abstract bool IsTradeAllowed( params object[] p );
        public abstract bool IsTradeContextBusy( params object[] p );
        public abstract bool IsVisualMode( params object[] p );
        public abstract int iTEMA( params object[] p );
        public abstract long iTime( params object[] p );
        public abstract int iTriX( params object[] p );
        public abstract int iVIDyA( params object[] p );
        public abstract long iVolume( params object[] p );
        public abstract int iVolumes( params object[] p );
        public abstract double iWPR( params object[] p );
        public abstract double log( params object[] p );
        public abstract double log10( params object[] p );
        /// <summary>
        /// MarketInfo returns a single double for every query, so List reports one Type however p
        /// selects the value.
        /// </summary>
        public abstract double MarketInfo( params object[] p );
        // MARKET BOOK EVENTS BEGIN
        public abstract bool MarketBookAdd( params object[] p );
        public abstract bool MarketBookGet( params object[] p );
        public abstract bool MarketBookRelease( params object[] p );
        // MARKET BOOK EVENTS END
        public abstract double MathAbs( params object[] p );
        public abstract double MathArccos( params object[] p );
        public abstract double MathArcsin( params object[] p );
        public abstract double MathArctan( params object[] p );
        public abstract double MathCeil( params object[] p );
        public abstract double MathCos( params object[] p );
        public abstract double MathExp( params object[] p );
        public abstract double MathFloor( params object[] p );
        public abstract bool MathIsValidNumber( params object[] p );
        public abstract double MathLog( params object[] p );
        public abstract double MathLog10( params object[] p );
        public abstract double MathMax( params object[] p );
        public abstract double MathMin( params object[] p );
        public abstract double MathMod( params object[] p );
        public abstract double MathPow( params object[] p );
        public abstract int MathRand( params object[] p );
        public abstract double MathRound( params object[] p );
        public abstract double MathSin( params object[] p );
        public abstract double MathSqrt( params object[] p );
        public abstract int MathSrand( params object[] p );
        public abstract double MathTan( params object[] p );
        /// <summary>
        /// MessageBox returns int, so List reports typeof(int) for it.
        /// </summary>
        public abstract int MessageBox( params object[] p );
        public abstract int Minute( params object[] p );
        public abstract int Month( params object[] p );
        // MQL InfoInteger
        public abstract int MQLInfoInteger( params object[] p );
        public abstract string MQLInfoString( params object[] p );
        // Functions for simulation with MetaTrader 5.
        public abstract bool MT5Initialize( params object[] p );
        public abstract bool MT5Shutdown( params object[] p );
        public abstract object MT5TerminalInfo( params object[] p );
        public abstract string MT5Version( params object[] p );
        public abstract bool MT5WaitForTerminal( params object[] p );
        public abstract object MT5CopyRatesFrom( params object[] p );
        public abstract object MT5CopyRatesFromPos( params object[] p );
        public abstract object MT5CopyRatesRange( params object[] p );
        public abstract object MT5CopyTicksFrom( params object[] p );
        public abstract object MT5CopyTicksRange( params object[] p );

        /// <summary>
        /// MQLSetInteger returns int.
        /// </summary>
        public abstract int MQLSetInteger( params object[] p );

        /// <summary>
        /// NormalizeDouble returns double.
        /// </summary>
        public abstract double NormalizeDouble( params object[] p );
        // Object functions
        public abstract bool ObjectCreate( params object[] p );
        public abstract bool ObjectDelete( params object[] p );
        public abstract string ObjectDescription( params object[] p );
        public abstract int ObjectFind( params object[] p );
        /// <summary>
        /// ObjectGet returns double even though ObjectGetInteger exists and returns long. Each is a
        /// separate entry with its own Type.
        /// </summary>
        public abstract double ObjectGet( params object[] p );
        public abstract double ObjectGetDouble( params object[] p );
        public abstract string ObjectGetFiboDescription( params object[] p );
        public abstract long ObjectGetInteger( params object[] p );
        public abstract int ObjectGetShiftByValue( params object[] p );
        public abstract string ObjectGetString( params object[] p );
        public abstract long ObjectGetTimeByValue( params object[] p );
        public abstract double ObjectGetValueByShift( params object[] p );
        public abstract double ObjectGetValueByTime( params object[] p );
        public abstract bool ObjectMove( params object[] p );
        public abstract string ObjectName( params object[] p );
        public abstract int ObjectsDeleteAll( params object[] p );
        public abstract bool ObjectSet( params object[] p );
        public abstract bool ObjectSetDouble( params object[] p );
        public abstract bool ObjectSetFiboDescription( params object[] p );
        public abstract bool ObjectSetInteger( params object[] p );
        public abstract bool ObjectSetString( params object[] p );
        public abstract bool ObjectSetText( params object[] p );
        public abstract int ObjectsTotal( params object[] p );
        public abstract int ObjectType( params object[] p );
        /// <summary>
        /// The Order* members type times as long and prices, lots, commission, swap and profit as
        /// double. MagicNumber, Ticket, Type, Print and the totals are int. OrderSend is int, while
        /// OrderSendAsync and the other order actions are bool.
        /// </summary>
        public abstract bool OrderCalcMargin( params object[] p );
        public abstract bool OrderCalcProfit( params object[] p );
        public abstract bool OrderCheck( params object[] p );
        public abstract bool OrderClose( params object[] p );
        public abstract bool OrderCloseBy( params object[] p );
        public abstract double OrderClosePrice( params object[] p );
        public abstract long OrderCloseTime( params object[] p );
        public abstract string OrderComment( params object[] p );
        public abstract double OrderCommission( params object[] p );
        public abstract bool OrderDelete( params object[] p );
        public abstract long OrderExpiration( params object[] p );
        public abstract double OrderGetDouble( params object[] p );
        public abstract long OrderGetInteger( params object[] p );
        public abstract string OrderGetString( params object[] p );
        public abstract uint OrderGetTicket( params object[] p );
        public abstract double OrderLots( params object[] p );
        public abstract int OrderMagicNumber( params object[] p );
        public abstract bool OrderModify( params object[] p );
        public abstract double OrderOpenPrice( params object[] p );
        public abstract long OrderOpenTime( params object[] p );
        public abstract int OrderPrint( params object[] p );
        public abstract double OrderProfit( params object[] p );
        public abstract bool OrderSelect( params object[] p );
        public abstract int OrderSend( params object[] p );
        public abstract bool OrderSendAsync( params object[] p );
        public abstract int OrdersHistoryTotal( params object[] p );
        public abstract double OrderStopLoss( params object[] p );
        public abstract int OrdersTotal( params object[] p );
        public abstract double OrderSwap( params object[] p );
        public abstract string OrderSymbol( params object[] p );
        public abstract double OrderTakeProfit( params object[] p );
        public abstract int OrderTicket( params object[] p );
        public abstract int OrderType( params object[] p );
        /// <summary>
        /// ParameterGetRange and ParameterSetRange both return bool.
        /// </summary>
        public abstract bool ParameterGetRange( params object[] p );
        public abstract bool ParameterSetRange( params object[] p );
        public abstract int Period( params object[] p );
        public abstract int PeriodSeconds( params object[] p );
        public abstract bool PlaySound( params object[] p );
        /// <summary>
        /// PlotIndexGetInteger returns int, while its three setters return bool.
        /// </summary>
        public abstract int PlotIndexGetInteger( params object[] p );
        public abstract bool PlotIndexSetDouble( params object[] p );
        public abstract bool PlotIndexSetInteger( params object[] p );
        public abstract bool PlotIndexSetString( params object[] p );
        /// <summary>
        /// Point returns double, while Digits returns int.
        /// </summary>
        public abstract double Point( params object[] p );
        // POSITION FUNCTIONS BEGIN
        public abstract double PositionGetDouble( params object[] p );
        public abstract long PositionGetInteger( params object[] p );
        public abstract string PositionGetString( params object[] p );
        public abstract string PositionGetSymbol( params object[] p );
        public abstract ulong PositionGetTicket( params object[] p );
        public abstract bool PositionSelect( params object[] p );
        public abstract bool PositionSelectByTicket( params object[] p );
        public abstract int PositionsTotal( params object[] p );
        // POSITION FUNCTIONS END
        public abstract double pow( params object[] p );
        /// <summary>
        /// Print and PrintFormat return int.
        /// </summary>
        public abstract int Print( params object[] p );
        public abstract int PrintFormat( params object[] p );
        public abstract int rand( params object[] p );
        public abstract bool RefreshRates( params object[] p );
        public abstract int ResetLastError( params object[] p );
        // Custom resources
        public abstract bool ResourceCreate( params object[] p );
        public abstract bool ResourceFree( params object[] p );
        public abstract bool ResourceReadImage( params object[] p );
        public abstract bool ResourceSave( params object[] p );
        public abstract double round( params object[] p );
        public abstract int Seconds( params object[] p );
        /// <summary>
        /// SendFTP, SendMail and SendNotification all return bool.
        /// </summary>
        public abstract bool SendFTP( params object[] p );
        public abstract bool SendMail( params object[] p );
        public abstract bool SendNotification( params object[] p );
        /// <summary>
        /// SeriesInfoInteger returns long.
        /// </summary>
        public abstract long SeriesInfoInteger( params object[] p );
        /// <summary>
        /// Among the SetIndex* members, SetIndexBuffer is bool and the rest return int.
        /// SetLevelStyle and SetLevelValue are also int.
        /// </summary>
        public abstract int SetIndexArrow( params object[] p );
        public abstract bool SetIndexBuffer( params object[] p );
        public abstract int SetIndexDrawBegin( params object[] p );
        public abstract int SetIndexEmptyValue( params object[] p );
        public abstract int SetIndexLabel( params object[] p );
        public abstract int SetIndexShift( params object[] p );
        public abstract int SetIndexStyle( params object[] p );
        public abstract int SetLevelStyle( params object[] p );
        public abstract int SetLevelValue( params object[] p );
        public abstract string ShortArrayToString( params object[] p );
        public abstract string ShortToString( params object[] p );
        // SIGNAL FUNCTIONS BEGIN
        public abstract double SignalBaseGetDouble( params object[] p );
        public abstract long SignalBaseGetInteger( params object[] p );
        public abstract string SignalBaseGetString( params object[] p );
        public abstract bool SignalBaseSelect( params object[] p );
        public abstract int SignalBaseTotal( params object[] p );
        public abstract double SignalInfoGetDouble( params object[] p );
        public abstract long SignalInfoGetInteger( params object[] p );
        public abstract string SignalInfoGetString( params object[] p );
        public abstract bool SignalInfoSetDouble( params object[] p );
        public abstract bool SignalInfoSetInteger( params object[] p );
        public abstract bool SignalSubscribe( params object[] p );
        public abstract bool SignalUnsubscribe( params object[] p );
        // SIGNAL FUNCTIONS END
        public abstract double sin( params object[] p );
        /// <summary>
        /// Sleep returns int, so an expression can use the call like any other valued function.
        /// </summary>
        public abstract int Sleep( params object[] p );
        // SOCKET FUNCTIONS BEGIN
        public abstract int SocketCreate( params object[] p );
        public abstract bool SocketClose( params object[] p );
        public abstract bool SocketConnect( params object[] p );
        public abstract bool SocketIsConnected( params object[] p );
        public abstract uint SocketIsReadable( params object[] p );
        public abstract bool SocketIsWritable( params object[] p );
        public abstract bool SocketTimeouts( params object[] p );
        public abstract int SocketRead( params object[] p );
        public abstract int SocketSend( params object[] p );
        public abstract bool SocketTlsHandshake( params object[] p );
        public abstract int SocketTlsCertificate( params object[] p );
        public abstract int SocketTlsRead( params object[] p );
        public abstract int SocketTlsReadAvailable( params object[] p );
        public abstract int SocketTlsSend( params object[] p );
        // SOCKET FUNCTIONS END
        public abstract double sqrt( params object[] p );
        public abstract int srand( params object[] p );
        /// <summary>
        /// StringGetChar and StringGetCharacter are the only members typed ushort. StringSetChar
        /// returns string, but StringSetCharacter returns bool. Similar names therefore do not
        /// guarantee the same Type in List.
        /// </summary>
        public abstract bool StringAdd( params object[] p );
        public abstract int StringBufferLen( params object[] p );
        public abstract int StringCompare( params object[] p );
        public abstract string StringConcatenate( params object[] p );
        public abstract bool StringFill( params object[] p );
        public abstract int StringFind( params object[] p );
        public abstract string StringFormat( params object[] p );
        public abstract ushort StringGetChar( params object[] p );
        public abstract ushort StringGetCharacter( params object[] p );
        public abstract bool StringInit( params object[] p );
        public abstract int StringLen( params object[] p );
        public abstract int StringReplace( params object[] p );
        public abstract string StringSetChar( params object[] p );
        public abstract bool StringSetCharacter( params object[] p );
        /// <summary>
        /// StringSplitWithoutEmptyEntries returns int. Any split parts have to come back through p
        /// rather than through the return value.
        /// </summary>
        public abstract int StringSplitWithoutEmptyEntries( params object[] p );
        public abstract string StringSubstr( params object[] p );
        public abstract int StringToCharArray( params object[] p );
        public abstract int StringToColor( params object[] p );
        public abstract double StringToDouble( params object[] p );
        /// <summary>
        /// StringToInteger returns long, but StrToInteger further down returns int. The two keys
        /// carry different Types despite the shared argument shape.
        /// </summary>
        public abstract long StringToInteger( params object[] p );
        public abstract bool StringToLower( params object[] p );
        public abstract int StringToShortArray( params object[] p );
        public abstract long StringToTime( params object[] p );
        public abstract bool StringToUpper( params object[] p );
        /// <summary>
        /// StringTrimLeft and StringTrimRight return string, while StringToLower and StringToUpper
        /// return bool.
        /// </summary>
        public abstract string StringTrimLeft( params object[] p );
        public abstract string StringTrimRight( params object[] p );
        /// <summary>
        /// StrToDouble returns double and StrToTime returns long, matching StringToDouble and
        /// StringToTime. StrToInteger is the exception in this group: it returns int, while
        /// StringToInteger returns long.
        /// </summary>
        public abstract double StrToDouble( params object[] p );
        public abstract int StrToInteger( params object[] p );
        public abstract long StrToTime( params object[] p );

        // MQL structure
        public abstract long StructToTime( params object[] p );

        /// <summary>
        /// Symbol returns string and SymbolName returns string. SymbolsTotal is int.
        /// </summary>
        public abstract string Symbol( params object[] p );
        public abstract double SymbolInfoDouble( params object[] p );
        /// <summary>
        /// SymbolInfoInteger returns long, SymbolInfoDouble double and SymbolInfoString string.
        /// SymbolInfoMarginRate, the Session members, SymbolInfoTick, SymbolIsSynchronized and
        /// SymbolSelect return bool.
        /// </summary>
        public abstract long SymbolInfoInteger( params object[] p );
        public abstract bool SymbolInfoMarginRate( params object[] p );
        public abstract bool SymbolInfoSessionQuote( params object[] p );
        public abstract bool SymbolInfoSessionTrade( params object[] p );
        public abstract string SymbolInfoString( params object[] p );
        public abstract bool SymbolInfoTick( params object[] p );
        public abstract bool SymbolIsSynchronized( params object[] p );
        public abstract string SymbolName( params object[] p );
        public abstract bool SymbolSelect( params object[] p );
        public abstract int SymbolsTotal( params object[] p );
        public abstract double tan( params object[] p );
        /// <summary>
        /// TerminalClose returns bool. TerminalCompany, TerminalInfoString, TerminalName and
        /// TerminalPath return string, and TerminalInfoDouble returns double.
        /// </summary>
        public abstract bool TerminalClose( params object[] p );
        public abstract string TerminalCompany( params object[] p );
        public abstract double TerminalInfoDouble( params object[] p );
        /// <summary>
        /// TerminalInfoInteger returns int, not the long of SymbolInfoInteger.
        /// </summary>
        public abstract int TerminalInfoInteger( params object[] p );
        public abstract string TerminalInfoString( params object[] p );
        public abstract string TerminalName( params object[] p );
        public abstract string TerminalPath( params object[] p );
        /// <summary>
        /// TesterStatistics returns double.
        /// </summary>
        public abstract double TesterStatistics( params object[] p );
        /// <summary>
        /// TextGetSize, TextOut and TextSetFont all return bool.
        /// </summary>
        public abstract bool TextGetSize( params object[] p );
        public abstract bool TextOut( params object[] p );
        public abstract bool TextSetFont( params object[] p );
        /// <summary>
        /// TimeCurrent, TimeGMT, TimeLocal and TimeTradeServer return long. The component getters,
        /// TimeDaylightSavings and TimeGMTOffset return int. TimeToStr and TimeToString return
        /// string, and TimeToStruct returns int.
        /// </summary>
        public abstract long TimeCurrent( params object[] p );
        public abstract int TimeDay( params object[] p );
        public abstract int TimeDaylightSavings( params object[] p );
        public abstract int TimeDayOfWeek( params object[] p );
        public abstract int TimeDayOfYear( params object[] p );
        public abstract long TimeGMT( params object[] p );
        public abstract int TimeGMTOffset( params object[] p );
        public abstract int TimeHour( params object[] p );
        public abstract long TimeLocal( params object[] p );
        public abstract int TimeMinute( params object[] p );
        public abstract int TimeMonth( params object[] p );
        public abstract int TimeSeconds( params object[] p );
        public abstract string TimeToStr( params object[] p );
        public abstract string TimeToString( params object[] p );
        public abstract int TimeToStruct( params object[] p );
        public abstract long TimeTradeServer( params object[] p );
        public abstract int TimeYear( params object[] p );
        /// <summary>
        /// UninitializeReason returns int.
        /// </summary>
        public abstract int UninitializeReason( params object[] p );
        /// <summary>
        /// WebRequest returns int.
        /// </summary>
        public abstract int WebRequest( params object[] p );
        /// <summary>
        /// The Window* members mostly return int. WindowExpertName returns string, WindowPriceMax,
        /// WindowPriceMin and WindowPriceOnDropped return double, WindowScreenShot returns bool and
        /// WindowTimeOnDropped returns long.
        /// </summary>
        public abstract int WindowBarsPerChart( params object[] p );
        public abstract string WindowExpertName( params object[] p );
        public abstract int WindowFind( params object[] p );
        public abstract int WindowFirstVisibleBar( params object[] p );
        public abstract int WindowHandle( params object[] p );
        public abstract int WindowIsVisible( params object[] p );
        public abstract int WindowOnDropped( params object[] p );
        public abstract double WindowPriceMax( params object[] p );
        public abstract double WindowPriceMin( params object[] p );
        public abstract double WindowPriceOnDropped( params object[] p );
        public abstract int WindowRedraw( params object[] p );
        public abstract bool WindowScreenShot( params object[] p );
        public abstract int WindowsTotal( params object[] p );
        public abstract long WindowTimeOnDropped( params object[] p );
        public abstract int WindowXOnDropped( params object[] p );
        public abstract int WindowYOnDropped( params object[] p );
        public abstract int Year( params object[] p );
        /// <summary>
        /// ZeroMemory returns int.
        /// </summary>
        public abstract int ZeroMemory( params object[] p );
        /// <summary>
        /// From here on, the members share return types with similarly named members above. CurTime
        /// and TimeCurrent are long, Highest and iHighest are int, and ScreenShot and
        /// WindowScreenShot are bool. Each is still a separate abstract member, so it needs its own
        /// override and gets its own entry in List.
        /// </summary>
        public abstract int BarsPerWindow( params object[] p );
        public abstract string ClientTerminalName( params object[] p );

        public abstract long CurTime( params object[] p );
        public abstract string CompanyName( params object[] p );
        public abstract int FirstVisibleBar( params object[] p );
        public abstract int Highest( params object[] p );
        public abstract int HistoryTotal( params object[] p );
        public abstract long LocalTime( params object[] p );
        public abstract int Lowest( params object[] p );
        public abstract int ObjectsRedraw( params object[] p );
        public abstract double PriceOnDropped( params object[] p );
        public abstract bool ScreenShot( params object[] p );
        public abstract string ServerAddress( params object[] p );
        public abstract long TimeOnDropped( params object[] p );

        /// <summary>
        /// Get list of expressions that can be analyzed.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, Type>> List
        {
            // Every enumeration runs the iterator body from the start, so the reflection query
            // runs again each time. Nothing is cached, so repeated enumeration repeats the cost,
            // but the result always matches the current declarations.
            get
            {
                // GetMethods() with no flags returns public instance and static methods, including
                // ToString, Equals, GetHashCode and GetType inherited from object. The IsAbstract
                // filter removes those and the List getter itself, leaving the declarations above.
                // Using typeof on this base, rather than GetType() on an instance, keeps the
                // result independent of any subclass. A protected or internal abstract member
                // would be left out, and reflection does not guarantee declaration order.
                foreach (var method in typeof(MqlFunctionsDeclarations).GetMethods().Where(x => x.IsAbstract))
                {
                    // Each pair holds the bare method name and its declared return type, for
                    // example ("ConvertToStringArray2", typeof(string[,])) or ("FileReadFloat",
                    // typeof(float)). Parameters are not recorded, since every entry takes params
                    // object[]. An overload added under an existing name would yield two pairs
                    // with equal keys.
                    yield return new KeyValuePair<string, Type>(method.Name, method.ReturnType);
                }
            }
        }
    }
}
