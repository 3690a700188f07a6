/*
 * Answers MQL terminal and environment queries for the simulated account with a few fixed values,
 * the program's folder, a symbol lookup on the account, and text measured through System.Drawing.
 * The TextFont field is state shared by TextSetFont and TextGetSize, so a font chosen by
 * TextSetFont applies to every later measurement; before any such call it is Arial at size 10. The
 * methods that take arguments read them in order from the params object array through Parameters.
 * The remaining groups (OpenCL, calendar, market depth, custom symbols, frames, terminal
 * properties, symbol sessions and TextOut) carry the NotImplemented attribute and throw
 * NotImplementedException.
 */
using System;
using System.Drawing;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions
    {
        /// <summary>
        /// Fixed answers, like IsTradeAllowed and IsDllsAllowed: experts may trade, libraries are
        /// not loaded and there is no visual tester.
        /// </summary>
        public override bool IsExpertEnabled(params object[] p)
        {
            // None of these three read p, so any arguments a script passes are accepted and
            // ignored.
            return true;
        }

        public override bool IsLibrariesAllowed(params object[] p)
        {
            return false;
        }

        public override bool IsVisualMode(params object[] p)
        {
            return false;
        }

        public override string TerminalName(params object[] p)
        {
            // A constant that depends on neither the arguments nor the account.
            return "EvlaLia";
        }

        /// <summary>
        /// The folder the program runs from.
        /// </summary>
        public override string TerminalPath(params object[] p)
        {
            // Read from the current AppDomain on each call rather than stored, so it is the
            // directory the program loaded from, not the process's working directory.
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Quotes are local, so every symbol the account knows is synchronized.
        /// </summary>
        public override bool SymbolIsSynchronized(params object[] p)
        {
            // The first slot is the symbol name; "" is the fallback given to Next for when it is
            // missing.
            FunctionParameters parameters = Parameters(p);
            string name = parameters.Next("");
            // Synchronized means only that the account has a symbol by this name; a name for which
            // GetSymbol returns null gives false.
            return Wrapper.Account.GetSymbol(name) != null;
        }

        /// <summary>
        /// The font TextGetSize measures with; TextSetFont replaces it.
        /// </summary>
        private Font TextFont = new Font("Arial", 10);

        /// <summary>
        /// A positive size is in points, a negative one in tenths of a pixel, as in MQL. Flags and
        /// orientation are not kept.
        /// </summary>
        public override bool TextSetFont(params object[] p)
        {
            // Name and size are read in that order; any further MQL arguments such as flags and
            // orientation stay unread.
            FunctionParameters parameters = Parameters(p);
            string name = parameters.Next("Arial");
            int size = parameters.Next(10);
            // Zero has no meaning in either unit, so it is refused with false and the previous
            // TextFont stays in place.
            if (size == 0)
                return false;
            // Dividing by 10f keeps the fraction: size 12 gives 12 points, while size -155 becomes
            // 155 / 10 = 15.5 pixels.
            TextFont = size > 0 ? new Font(name, size, GraphicsUnit.Point) : new Font(name, -size / 10f, GraphicsUnit.Pixel);
            return true;
        }

        /// <summary>
        /// Writes the width and height in pixels back into slots 1 and 2 of the arguments, as
        /// ChartXYToTimePrice does with its results.
        /// </summary>
        public override bool TextGetSize(params object[] p)
        {
            // Only slot 0, the text, goes through Parameters; slots 1 and 2 are outputs, not
            // inputs.
            FunctionParameters parameters = Parameters(p);
            string text = parameters.Next("");
            // Without both output slots there is nowhere to write the size, so it returns false
            // before any drawing objects are created.
            if (p.Length < 3)
                return false;
            // The 1 by 1 bitmap exists only to supply a Graphics to measure with; both are
            // disposed when the block ends.
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // Measured with whatever TextFont currently holds; a null text is measured as
                // empty. The result can be fractional.
                SizeF size = graphics.MeasureString(text ?? "", TextFont);
                // Rounded up so the reported box always holds the text: a width of 37.2 becomes
                // 38. The uint is written into the same array the caller passed, so a caller
                // holding that array reads it after the call.
                p[1] = (uint)Math.Ceiling(size.Width);
                p[2] = (uint)Math.Ceiling(size.Height);
            }
            return true;
        }

        // OpenCL: there is no OpenCL device.
        [NotImplemented]
        public override int CLBufferCreate(params object[] p)
        {
            // Like every CL method below, it ignores p and throws NotImplementedException, so a
            // script gets an exception instead of an MQL return value such as -1 or false.
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CLBufferFree(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override uint CLBufferRead(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override uint CLBufferWrite(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CLContextCreate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CLContextFree(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CLExecute(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CLGetDeviceInfo(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override long CLGetInfoInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CLHandleType(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CLKernelCreate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CLKernelFree(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CLProgramCreate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CLProgramFree(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CLSetKernelArg(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CLSetKernelArgMem(params object[] p)
        {
            throw new NotImplementedException();
        }

        // Economic calendar: the program has no calendar data.
        [NotImplemented]
        public override int CalendarCountries(params object[] p)
        {
            // The calendar calls throw in the same way, so a script cannot tell an empty calendar
            // from a missing one by a return value.
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CalendarCountryById(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CalendarEventByCountry(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CalendarEventByCurrency(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CalendarEventById(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CalendarValueById(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CalendarValueHistory(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CalendarValueHistoryByEvent(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CalendarValueLast(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CalendarValueLastByEvent(params object[] p)
        {
            throw new NotImplementedException();
        }

        // Market depth: the quotes hold bid and ask only, no order book.
        [NotImplemented]
        public override bool MarketBookAdd(params object[] p)
        {
            // Subscribing, reading and releasing the book all throw at once, before touching any
            // account state.
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool MarketBookGet(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool MarketBookRelease(params object[] p)
        {
            throw new NotImplementedException();
        }

        // Custom symbols: the symbols come from the quotes storage and can't be made by a script.
        [NotImplemented]
        public override int CustomBookAdd(params object[] p)
        {
            // Each Custom method throws before reading its arguments, so no symbol, rate or tick
            // is created, changed or deleted.
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CustomRatesDelete(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CustomRatesReplace(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CustomRatesUpdate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CustomSymbolCreate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CustomSymbolDelete(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CustomSymbolSetDouble(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CustomSymbolSetInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CustomSymbolSetMarginRate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CustomSymbolSetSessionQuote(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CustomSymbolSetSessionTrade(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool CustomSymbolSetString(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CustomTicksAdd(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CustomTicksDelete(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int CustomTicksReplace(params object[] p)
        {
            throw new NotImplementedException();
        }

        // Optimisation frames: there is no strategy optimiser.
        [NotImplemented]
        public override bool FrameAdd(params object[] p)
        {
            // The frame calls throw as well, including FrameFirst and FrameNext, which a script
            // would call in a loop over frames.
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool FrameFilter(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool FrameFirst(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool FrameInputs(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool FrameNext(params object[] p)
        {
            throw new NotImplementedException();
        }

        // Terminal: the simulator has no terminal to close or to describe by property.
        [NotImplemented]
        public override bool TerminalClose(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override double TerminalInfoDouble(params object[] p)
        {
            // The TerminalInfo getters throw for every property id, including ones that
            // TerminalName and TerminalPath above do answer.
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int TerminalInfoInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override string TerminalInfoString(params object[] p)
        {
            throw new NotImplementedException();
        }

        // Symbol sessions and margin rates: the symbols carry no session times or per-order-type margin rates.
        [NotImplemented]
        public override bool SymbolInfoMarginRate(params object[] p)
        {
            // These throw for every symbol, including ones that SymbolIsSynchronized reports as
            // known to the account.
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SymbolInfoSessionQuote(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool SymbolInfoSessionTrade(params object[] p)
        {
            throw new NotImplementedException();
        }

        // TextOut draws into image resources, which ResourceCreate doesn't provide.
        [NotImplemented]
        public override bool TextOut(params object[] p)
        {
            // Throws whatever the text, position or target; TextSetFont and TextGetSize above keep
            // working because they only measure and never draw.
            throw new NotImplementedException();
        }
    }
}
