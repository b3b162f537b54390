/*
 * Builds a name-to-FieldInfo map of a type's instance fields, public and non-public, so fields can
 * be found by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MsgPack
{
    public class ReflectionCacheEntry
	{
		private const BindingFlags FieldBindingFlags = BindingFlags.Public
				| BindingFlags.NonPublic
				| BindingFlags.Instance
				| BindingFlags.GetField
				| BindingFlags.SetField;
        
        public ReflectionCacheEntry(Type t)
        {
			var fields	= t.GetFields(FieldBindingFlags);

			var map = new Dictionary<string, FieldInfo>(fields.Length);
			for( int i = 0; i < fields.Length; i++ ){
				var field = fields[i];
				var name = field.Name;
				// A name such as "<Score>k__BackingField" is cut to "Score", the text between '<'
				// and the first '>'; with nothing in between it stays whole.
				if( name[0] == '<' ){
					int pos;
					if( 1 < (pos = name.IndexOf('>')) ){
						name = name.Substring( 1, pos - 1 );
					}
				}
				// A later field with the same key overwrites an earlier one.
				map[ name ] = field;
			}
			FieldMap	= map;
        }

        public IDictionary<string, FieldInfo> FieldMap{ get; private set; }
	}
}
