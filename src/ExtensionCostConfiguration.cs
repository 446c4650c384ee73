/*
 * Extension cost row: an ItemWithCount item and amount for one extension.
 */
using System;

[Serializable]
public class ExtensionCostConfiguration: ItemWithCount
{
	///<summary>Номер расширения</summary>
	public int extension_id; 
}
