/*
 * Lets an enum member carry a display alias: GetAlias returns the AliasAttribute text of the
 * member's field, or the member's ToString() name when that field has no attribute.
 */
using System;
using System.Reflection;
	
[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public class AliasAttribute : Attribute
{
	public AliasAttribute (string alias) { this.alias = alias; }
	public string alias { get; private set; }
}

public static class AliasAttributeExtention
{
	public static string GetAlias(this Enum value)
	{
		FieldInfo field = value.GetType().GetField(value.ToString());
		AliasAttribute[] attributes = (AliasAttribute[])field.GetCustomAttributes(typeof(AliasAttribute), false);
		return 0 < attributes.Length ? attributes[0].alias : value.ToString();
	}
}
