/*
 * Declares an empty marker attribute that can be applied only to properties.
 */
using System;

namespace EvlaLia.Reflection.Properties
{
	[AttributeUsage(AttributeTargets.Property)]
	public class PropertiesAttribute : Attribute
	{
	}
}
