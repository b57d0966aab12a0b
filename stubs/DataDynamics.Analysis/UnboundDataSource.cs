// Stand-in for the outside pivot library: a data source over the first table of a DataSet, shaped
// by a custom schema, and the permissions a view holds.
using System;
using System.Collections.Generic;
using System.Data;
using DataDynamics.Analysis.Schema;

namespace DataDynamics.Analysis.DataSources {
	public class UnboundDataSource {
		public DataSet DataSource { get; set; }
		public SchemaDefinition CustomSchema { get; set; }
		internal SchemaDefinition Schema { get; private set; }
		internal List<Dictionary<string, object>> Rows { get; private set; }
		internal event Action Connected;

		/// <summary>Works out each row's query fields in order, then tells the view bound to it.</summary>
		public void Connect() {
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			foreach ( DataRow dataRow in DataSource.Tables[ 0 ].Rows ) {
				Dictionary<string, object> row = new Dictionary<string, object>();
				foreach ( QueryFieldBuilder field in CustomSchema.QueryFields )
					row[ field.Name ] = field.Expression != null ? Evaluator.Evaluate( field.Expression, row )
						: dataRow[ field.Name ] == DBNull.Value ? null : dataRow[ field.Name ];
				rows.Add( row );
			}
			Schema = CustomSchema;
			Rows = rows;
			Connected?.Invoke();
		}
	}
}

namespace DataDynamics.Analysis.Permissions {
	/// <summary>Held as given: the stand-in has nothing that permissions limit.</summary>
	public class StaticPermissions {
		readonly string permissions;
		public StaticPermissions( string permissions ) { this.permissions = permissions; }
	}
}
