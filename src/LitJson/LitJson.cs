/*
 * Parser condition states and reflected member metadata, marking fields versus properties along
 * with their type.
 */
using System;
using System.Reflection;



namespace LitJson
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}

namespace LitJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool IsField;
		public Type     Type;
	}
}
