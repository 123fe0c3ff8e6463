/*
 * Attribute that only methods can take; its constructor takes a Type and keeps nothing.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public sealed class MonoPInvokeCallbackAttribute :Attribute
{
	public MonoPInvokeCallbackAttribute( Type t )
	{
	}
}
