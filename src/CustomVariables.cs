/*
 * Plain row holding a name string and a value string, keyed by the inherited id.
 */
using System;

[Serializable]
public class CustomVariables : BaseIdClass
{
	public string name;
	public string value;
}
