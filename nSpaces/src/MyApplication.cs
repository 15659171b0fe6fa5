/*
 * A serializable application name and path, both empty by default, that toXMLString writes as an
 * app element.
 */
using System;
using System.Text;

namespace nSpaces {
	[Serializable]
	public class MyApplication {
		private String _name = "";
		private String _path = "";

		public MyApplication() {
			
		}
		
		public String name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}
		
		public String path {
			get {
				return _path;
			}
			set {
				_path = value;
			}
		}
		
		public String toXMLString() {
			StringBuilder sb = new StringBuilder("<app>");
			// Both values go inside CDATA sections unescaped, so they appear in the XML exactly as
			// stored.
			sb.Append("<name><![CDATA[").Append(_name).Append("]]></name>").Append("<path><![CDATA[").Append(_path).Append("]]></path></app>");
			return sb.ToString();
		}
	}
}
