// Stand-in for the outside pivot library's view, a plain stand-in for its renderer: a tree of the
// schema and a grid of the selected field's members by the measures. No drag and drop, charts,
// saving or layouts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DataDynamics.Analysis.DataSources;
using DataDynamics.Analysis.Permissions;
using DataDynamics.Analysis.Schema;

namespace DataDynamics.Analysis.Windows.Forms {
	public class PivotView : Control {
		readonly TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 240, HideSelection = false };
		readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };
		UnboundDataSource dataSource;

		public PivotView() {
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			Controls.Add( grid );
			Controls.Add( tree );
			tree.AfterSelect += ( sender, e ) => ShowMembers( e.Node );
		}

		public StaticPermissions Permissions { get; set; }

		public UnboundDataSource DataSource {
			get { return dataSource; }
			set {
				if ( dataSource != null )
					dataSource.Connected -= ShowSchema;
				dataSource = value;
				if ( dataSource != null )
					dataSource.Connected += ShowSchema;
			}
		}

		/// <summary>A node per dimension, its fields under it by caption, a hierarchy's levels under the hierarchy.</summary>
		void ShowSchema() {
			tree.Nodes.Clear();
			foreach ( DimensionBuilder dimension in dataSource.Schema.Dimensions ) {
				TreeNode node = tree.Nodes.Add( dimension.Name );
				node.Tag = dimension;
				foreach ( FieldBuilder field in dimension.Fields ) {
					TreeNode child = node.Nodes.Add( field.Caption );
					child.Tag = field;
					if ( field is HierarchyBuilder hierarchy )
						foreach ( LevelBuilder level in hierarchy.Levels )
							child.Nodes.Add( level.Caption ).Tag = level;
				}
			}
			tree.ExpandAll();
			tree.SelectedNode = tree.Nodes.Cast<TreeNode>().FirstOrDefault( n => n.Tag is AttributesDimBuilder );
		}

		/// <summary>A row per member of the node's attribute or level, a column per measure.</summary>
		void ShowMembers( TreeNode node ) {
			object field = node.Tag is DimensionBuilder dimension ? dimension.DefaultField : node.Tag;
			List<FieldBuilder> keys;
			if ( field is HierarchyBuilder hierarchy )
				keys = hierarchy.Levels.Take( 1 ).ToList<FieldBuilder>();
			else if ( field is LevelBuilder level ) {
				List<LevelBuilder> levels = ( ( HierarchyBuilder ) node.Parent.Tag ).Levels;
				keys = levels.Take( levels.IndexOf( level ) + 1 ).ToList<FieldBuilder>();
			} else if ( field is AttributeBuilder attribute )
				keys = new List<FieldBuilder> { attribute };
			else
				return;
			FieldBuilder shown = keys.Last();
			List<MeasureBuilder> measures = dataSource.Schema.Dimensions.OfType<MeasuresDimBuilder>()
				.SelectMany( d => d.Fields ).OfType<MeasureBuilder>().ToList();
			grid.Columns.Clear();
			grid.Columns.Add( shown.Name, shown.Caption );
			foreach ( MeasureBuilder measure in measures )
				grid.Columns.Add( measure.Name, measure.Caption );
			foreach ( var member in dataSource.Rows.GroupBy( row => string.Join( "\n", keys.Select( k => Evaluator.Evaluate( k.Expression, row ) ) ) ) ) {
				object caption = Evaluator.Evaluate( shown.CaptionExpression ?? shown.Expression, member.First() );
				grid.Rows.Add( new object[] { Convert.ToString( caption ) }.Concat( measures.Select( m => m.Aggregate( member ) ) ).ToArray() );
			}
		}
	}
}
