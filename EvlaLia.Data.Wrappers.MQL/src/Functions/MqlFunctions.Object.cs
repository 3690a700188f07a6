/*
 * Implements the script-facing chart-object functions: bulk deletion, counting, type lookup and
 * property setters. Each call wraps its raw argument array with Parameters and reads values in
 * order with Next, so the position of each argument matters. An object is reached through a chart,
 * either the script's own (Wrapper.Chart) or one resolved from an id with Wrapper.GetChart, and
 * then found by name with GetObject or through the chart's window lists. A missing chart, window
 * or object gives 0, -1 or false, and the setters write straight onto the MqlChartObject that was
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Chart;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions
    {
        /// <summary>
        /// Dispatches on argument count. Two arguments are window and type on the script's own
        /// chart. Three add a leading chart id, and four also add a name prefix after the chart id.
        /// Any other count deletes nothing and returns 0. A value of -1 for window or type means no
        /// filter.
        /// </summary>
        public override int ObjectsDeleteAll(params object[] p)
        {
            // Count is the number of arguments the caller passed, and it alone chooses the form
            // below; values are then taken left to right by Next.
            FunctionParameters parameters = Parameters(p);
            switch (parameters.Count)
            {
                case 2:
                    // Two-argument form: window first, then type. It works on the script's own
                    // chart, and with no chart there is nothing to delete.
                    int windowL = parameters.Next(-1);
                    int typeL = parameters.Next(-1);
                    MqlChart chartL = Wrapper.Chart;
                    if (chartL == null)
                        return 0;
                    // Start from every object on the chart. A window filter replaces this set with
                    // the window's own object list rather than narrowing it.
                    IEnumerable<MqlChartObject> objects1 = chartL.Objects;
                    if (windowL != -1)
                    {
                        // GetAtOrDefault gives null for an index the chart has no window for, e.g.
                        // window 3 on a chart with two windows, and then nothing is deleted.
                        MqlChartWindow w = chartL.Windows.GetAtOrDefault(windowL);
                        if (w == null)
                            return 0;
                        objects1 = w.Objects;
                    }
                    if (typeL != -1)
                    {
                        // The script passes the type as a number, and GetEnumValue turns it into
                        // ENUM_OBJECT, with OBJ_EVENT as its second argument. The Where is
                        // deferred and only runs when the array is built below.
                        var type = Wrapper.GetEnumValue<ENUM_OBJECT>(typeL, ENUM_OBJECT.OBJ_EVENT);
                        objects1 = objects1.Where(x => x.Type == type);
                    }
                    int counter1 = 0;
                    // ToArray takes a snapshot of the matching objects before any deletion, so
                    // DeleteObject can change the chart's lists while the loop walks a fixed
                    // array. The counter equals the number of DeleteObject calls, e.g. 3 matching
                    // objects return 3.
                    foreach (MqlChartObject obj in objects1.ToArray())
                    {
                        chartL.DeleteObject(obj);
                        counter1++;
                    }
                    return counter1;
                case 3:
                    // Three-argument form: chart id, window, type. The chart comes from
                    // Wrapper.GetChart, and the remaining steps mirror the two-argument form.
                    long chartL3 = parameters.Next(0L);
                    int window3 = parameters.Next(-1);
                    int type3 = parameters.Next(-1);
                    MqlChart chart = Wrapper.GetChart(chartL3);
                    if (chart == null)
                        return 0;
                    IEnumerable<MqlChartObject> objects3 = chart.Objects;
                    if (window3 != -1)
                    {
                        MqlChartWindow w = chart.Windows.GetAtOrDefault(window3);
                        if (w == null)
                            return 0;
                        objects3 = w.Objects;
                    }
                    if (type3 != -1)
                    {
                        var type = Wrapper.GetEnumValue<ENUM_OBJECT>(type3, ENUM_OBJECT.OBJ_EVENT);
                        objects3 = objects3.Where(x => x.Type == type);
                    }
                    int counter3 = 0;
                    foreach (MqlChartObject obj in objects3.ToArray())
                    {
                        chart.DeleteObject(obj);
                        counter3++;
                    }
                    return counter3;
                case 4:
                    // Four-argument order is chart id, prefix, window, type, so the prefix is read
                    // before the window and the type.
                    long chartL4 = parameters.Next(0L);
                    string prefix = parameters.Next("PREFIX");
                    int window4 = parameters.Next(-1);
                    int type4 = parameters.Next(-1);
                    MqlChart chartNow = Wrapper.GetChart(chartL4);
                    if (chartNow == null)
                        return 0;
                    IEnumerable<MqlChartObject> objects4 = chartNow.Objects;
                    if (window4 != -1)
                    {
                        MqlChartWindow w = chartNow.Windows.GetAtOrDefault(window4);
                        if (w == null)
                            return 0;
                        objects4 = w.Objects;
                    }
                    if (type4 != -1)
                    {
                        var type = Wrapper.GetEnumValue<ENUM_OBJECT>(type4, ENUM_OBJECT.OBJ_EVENT);
                        objects4 = objects4.Where(x => x.Type == type);
                    }
                    // An object matches when its name starts with the prefix. StartsWith compares
                    // using the current culture, and an empty prefix matches every object.
                    objects4 = objects4.Where(x => x.Name.StartsWith(prefix));
                    int counter4 = 0;
                    // The window, type and prefix filters are all evaluated together here, when
                    // ToArray runs.
                    foreach (MqlChartObject obj in objects4.ToArray())
                    {
                        chartNow.DeleteObject(obj);
                        counter4++;
                    }
                    return counter4;
            }
            return 0;
        }
        /// <summary>
        /// Sets a property on an object of the script's own chart. The value is converted from
        /// its script form with FromMqlType before being stored. An unknown name returns false.
        /// </summary>
        public override bool ObjectSet(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // Arguments are name, property and value, in that order.
            string nameL = parameters.Next("");
            var indexL = parameters.Next(ENUM_OBJECT_PROPERTY.OBJPROP_TIME1);
            object valueL = parameters.Next<object>(null);
            // Only the script's own chart is searched. GetObject gives null for a name that is not
            // on it, and that null becomes the false result.
            MqlChartObject chartObjectL = Wrapper.Chart.GetObject(nameL);
            if (chartObjectL == null)
                return false;
            chartObjectL.SetProperty(indexL, valueL.FromMqlType());
            return true;
        }
        public override bool ObjectSetDouble(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // Exactly four arguments means chart id, name, property, value. Any other count is
            // read as the five-argument layout, with an int modifier between property and value
            // that goes to the SetProperty overload taking it.
            if (parameters.Count == 4)
            {
                long chartId = parameters.Next(0L);
                string objName = parameters.Next("");
                var propId = parameters.Next(ENUM_OBJECT_PROPERTY_DOUBLE.OBJPROP_PRICE);
                double value = parameters.Next<double>(0);
                MqlChart chart = Wrapper.GetChart(chartId);
                if (chart == null)
                    return false;
                MqlChartObject chartObject = chart.GetObject(objName);
                if (chartObject == null)
                    return false;
                chartObject.SetProperty(propId, value);
                return true;
            }
            else
            {
                long chartId = parameters.Next(0L);
                string objName = parameters.Next("");
                var propId = parameters.Next(ENUM_OBJECT_PROPERTY_DOUBLE.OBJPROP_PRICE);
                int modifier = parameters.Next(0);
                double value = parameters.Next<double>(0);
                MqlChart chart = Wrapper.GetChart(chartId);
                if (chart == null)
                    return false;
                MqlChartObject chartObject = chart.GetObject(objName);
                if (chartObject == null)
                    return false;
                chartObject.SetProperty(propId, modifier, value);
                return true;
            }
        }
        /// <summary>
        /// Stores a string in a level property of an object on the script's chart. The level is
        /// chosen by its offset from OBJPROP_FIRSTLEVEL.
        /// </summary>
        public override bool ObjectSetFiboDescription(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string nameL = parameters.Next("");
            int idxL = parameters.Next(0);
            string value = parameters.Next("");
            MqlChartObject chartObjectL = Wrapper.Chart.GetObject(nameL);
            if (chartObjectL == null)
                return false;
            // The level index is added to the enum value: idxL 0 selects OBJPROP_FIRSTLEVEL
            // itself, and idxL 2 selects the member whose value is two higher.
            var indexL = ENUM_OBJECT_PROPERTY.OBJPROP_FIRSTLEVEL + idxL;
            chartObjectL.SetProperty(indexL, value);
            return true;
        }
        /// <summary>
        /// Uses the same two layouts as ObjectSetDouble: four arguments have no modifier, and any
        /// other count has an int modifier before the value. Here the value is read as a long.
        /// </summary>
        public override bool ObjectSetInteger(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            if (parameters.Count == 4)
            {
                long chartId = parameters.Next(0L);
                string objName = parameters.Next("");
                var propId = parameters.Next(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_COLOR);
                long value = parameters.Next(0L);
                MqlChart chart = Wrapper.GetChart(chartId);
                if (chart == null)
                    return false;
                MqlChartObject chartObject = chart.GetObject(objName);
                if (chartObject == null)
                    return false;
                chartObject.SetProperty(propId, value);
                return true;
            }
            else
            {
                long chartId = parameters.Next(0L);
                string objName = parameters.Next("");
                var propId = parameters.Next(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_COLOR);
                int modifier = parameters.Next(0);
                long value = parameters.Next(0L);
                MqlChart chart = Wrapper.GetChart(chartId);
                if (chart == null)
                    return false;
                MqlChartObject chartObject = chart.GetObject(objName);
                if (chartObject == null)
                    return false;
                chartObject.SetProperty(propId, modifier, value);
                return true;
            }
        }
        /// <summary>
        /// Same dispatch by count for string properties, with the value read as a string.
        /// </summary>
        public override bool ObjectSetString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            if (parameters.Count == 4)
            {
                long chartId = parameters.Next(0L);
                string objName = parameters.Next("");
                var propId = parameters.Next(ENUM_OBJECT_PROPERTY_STRING.OBJPROP_TEXT);
                string value = parameters.Next("");
                MqlChart chart = Wrapper.GetChart(chartId);
                if (chart == null)
                    return false;
                MqlChartObject chartObject = chart.GetObject(objName);
                if (chartObject == null)
                    return false;
                chartObject.SetProperty(propId, value);
                return true;
            }
            else
            {
                long chartId = parameters.Next(0L);
                string objName = parameters.Next("");
                var propId = parameters.Next(ENUM_OBJECT_PROPERTY_STRING.OBJPROP_TEXT);
                int modifier = parameters.Next(0);
                string value = parameters.Next("");
                MqlChart chart = Wrapper.GetChart(chartId);
                if (chart == null)
                    return false;
                MqlChartObject chartObject = chart.GetObject(objName);
                if (chartObject == null)
                    return false;
                chartObject.SetProperty(propId, modifier, value);
                return true;
            }
        }

        /// <summary>
        /// Arguments are name, text, font size, font name and colour. The four description fields
        /// of the script's chart object are overwritten together.
        /// </summary>
        public override bool ObjectSetText(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string nameL = parameters.Next("");
            string txtL = parameters.Next("");
            int fontsizeL = parameters.Next(0);
            string fontNameL = parameters.Next("");
            // The colour is read as an int, with -1 given to Next, and FromMqlColor converts it
            // before it is stored.
            int clrL = parameters.Next(-1);
            MqlChartObject chartObject = Wrapper.Chart.GetObject(nameL);
            if (chartObject == null)
                return false;
            chartObject.Description = txtL;
            chartObject.DescriptionFontSize = fontsizeL;
            chartObject.DescriptionFontName = fontNameL;
            chartObject.DescriptionTextColor = clrL.FromMqlColor();
            return true;
        }
        /// <summary>
        /// A first argument held as a long selects the chart-id form: chart, window, type. Any
        /// other first argument is read as the type for the script's own chart. A value of -1
        /// means no filter, and an unknown chart or window gives 0.
        /// </summary>
        public override int ObjectsTotal(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            IEnumerable<MqlChartObject> objectsL;
            // Is<long> checks the runtime type of the first argument. An int 0 therefore takes the
            // own-chart branch as a type, while 0L is taken as a chart id.
            if (parameters[0].Is<long>())
            {
                long chartId = parameters.Next(0L);
                MqlChart chart = Wrapper.GetChart(chartId);
                if (chart == null)
                    return 0;
                objectsL = chart.Objects;
                // The window is read only after the chart lookup succeeds. A value of -1 keeps all
                // of the chart's objects; otherwise the window's own list is used.
                int window = parameters.Next(-1);
                if (window != -1)
                {
                    MqlChartWindow w = chart.Windows.GetAtOrDefault(window);
                    if (w == null)
                        return 0;
                    objectsL = w.Objects;
                }
                int type = parameters.Next(-1);
                if (type != -1)
                {
                    // On this path the conversion uses Indicator.GetEnumValue, with OBJ_VLINE as
                    // its second argument.
                    ENUM_OBJECT typeV = Indicator.GetEnumValue<ENUM_OBJECT>(type, ENUM_OBJECT.OBJ_VLINE);
                    objectsL = objectsL.Where(x => x.Type == typeV);
                }
            }
            else
            {
                // The own-chart form reads only a type and has no window filter.
                objectsL = Wrapper.Chart.Objects;
                int type = parameters.Next(-1);
                if (type != -1)
                {
                    ENUM_OBJECT typeV = Indicator.GetEnumValue<ENUM_OBJECT>(type, ENUM_OBJECT.OBJ_VLINE);
                    objectsL = objectsL.Where(x => x.Type == typeV);
                }
            }
            // Count enumerates the deferred filters once, and an empty set gives 0.
            return objectsL.Count();
        }
        /// <summary>
        /// Returns -1 when the script's chart has no object with the given name. Otherwise it
        /// returns the index that Indicator.GetEnumIndex gives for the object's type.
        /// </summary>
        public override int ObjectType(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string nameL = parameters.Next<string>(null);
            MqlChartObject obj = Wrapper.Chart.GetObject(nameL);
            if (obj == null)
                return -1;
            return Indicator.GetEnumIndex(obj.Type);
        }
    }
}
