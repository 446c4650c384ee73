/*
 * Extension finalize cost row: an ItemWithCount item and amount for one extension.
 */
using System;

[Serializable]
public class ExtensionFinalizeCostConfiguration: ItemWithCount
{
	///<summary>Номер расширения</summary>
	public int extension_id; 
}
