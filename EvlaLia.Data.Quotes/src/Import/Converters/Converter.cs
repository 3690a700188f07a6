/*
 * Abstract base for text quote converters: Detect judges whether a sample text fits the format,
 * and Convert rewrites one line of it. Factory is built from this base and ConverterAttribute.
 */
using System;
using EvlaLia.Reflection;

namespace EvlaLia.Data.Quotes.Import.Converters
{
	public abstract class Converter
	{
		public static readonly ClassFactory<Converter> Factory = ClassFactory.Build<Converter, ConverterAttribute>();
		public abstract bool Detect(string text);
		public abstract string Convert(string line);
	}

	public class ConverterAttribute : ClassFactoryAttribute
	{
		public ConverterAttribute(string name) : base(name)
		{
		}
	}
}
