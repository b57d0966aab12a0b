// Stand-in for the outside pivot library: the schema builders that Form1 calls, keeping what it
// gives them, and the SchemaDefinition that BuildSchema hands to the data source.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace DataDynamics.Analysis {
	public enum AggregateFunction { Sum, Count, Average }
}

namespace DataDynamics.Analysis.Schema {
	public abstract class Named {
		protected Named( string name ) { Name = name; }
		public string Name { get; }
	}

	/// <summary>Items keyed by name, in the order added.</summary>
	public class NamedCollection<T> : KeyedCollection<string, T> where T : Named {
		protected override string GetKeyForItem( T item ) => item.Name;
		public IEnumerable<T> Values => this;
	}

	public abstract class FieldBuilder : Named {
		protected FieldBuilder( string name ) : base( name ) { Caption = name; }
		public string Caption { get; set; }
		internal string Expression { get; set; }
		internal string CaptionExpression { get; set; }
		internal Type DataType { get; set; }
	}

	public abstract class FieldBuilder<TSelf> : FieldBuilder where TSelf : FieldBuilder<TSelf> {
		protected FieldBuilder( string name ) : base( name ) { }
		public TSelf SetCaption( string caption ) { Caption = caption; return ( TSelf ) this; }
		public TSelf SetExpression<T>( string expression ) { Expression = expression; DataType = typeof( T ); return ( TSelf ) this; }
		public TSelf SetCaptionExpression( string expression ) { CaptionExpression = expression; return ( TSelf ) this; }
	}

	public class QueryFieldBuilder : FieldBuilder<QueryFieldBuilder> {
		public QueryFieldBuilder( string name ) : base( name ) { }
	}

	/// <summary>A query field that reads the column of its name.</summary>
	public class SimpleFieldBuilder : QueryFieldBuilder {
		public SimpleFieldBuilder( string name ) : base( name ) { }
	}

	public class AttributeBuilder : FieldBuilder<AttributeBuilder> {
		public AttributeBuilder( string name ) : base( name ) { }
	}

	public class LevelBuilder : FieldBuilder<LevelBuilder> {
		public LevelBuilder( string name ) : base( name ) { }
	}

	public class HierarchyBuilder : FieldBuilder {
		public HierarchyBuilder( string name ) : base( name ) { }
		internal List<LevelBuilder> Levels { get; } = new List<LevelBuilder>();
		public void AddLevel( LevelBuilder level ) { Levels.Add( level ); }
	}

	public class MeasureBuilder : FieldBuilder<MeasureBuilder> {
		AggregateFunction function = AggregateFunction.Sum;
		string format, locale;
		public MeasureBuilder( string name ) : base( name ) { }
		public MeasureBuilder SetAggregateFunction( AggregateFunction function ) { this.function = function; return this; }
		public MeasureBuilder SetDefaultFormat( string format ) { this.format = format; return this; }
		public MeasureBuilder SetLocale( string locale ) { this.locale = locale; return this; }

		/// <summary>The aggregate over the rows' non-empty values, formatted; null where there are none.</summary>
		internal string Aggregate( IEnumerable<Dictionary<string, object>> rows ) {
			List<object> values = rows.Select( row => Evaluator.Evaluate( Expression, row ) ).Where( v => v != null ).ToList();
			if ( values.Count == 0 )
				return null;
			decimal result = function == AggregateFunction.Count ? values.Count
				: values.Sum( v => Convert.ToDecimal( v ) ) / ( function == AggregateFunction.Average ? values.Count : 1 );
			IFormattable typed = ( IFormattable ) Convert.ChangeType( result, DataType ?? typeof( decimal ), CultureInfo.InvariantCulture );
			return typed.ToString( format, locale == null ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo( locale ) );
		}
	}

	public abstract class DimensionBuilder : Named {
		FieldBuilder defaultField;
		protected DimensionBuilder( string name ) : base( name ) { }
		public NamedCollection<FieldBuilder> Fields { get; } = new NamedCollection<FieldBuilder>();
		internal FieldBuilder DefaultField => defaultField ?? Fields.FirstOrDefault();
		public void AddField( FieldBuilder field ) { Fields.Add( field ); }
		public void SetDefaultField( FieldBuilder field ) { defaultField = field; }
	}

	public class AttributesDimBuilder : DimensionBuilder {
		public AttributesDimBuilder( string name ) : base( name ) { }
		public void AddFields( params FieldBuilder[] fields ) { foreach ( FieldBuilder field in fields ) AddField( field ); }
		public void RemoveField( FieldBuilder field ) { Fields.Remove( field ); }
	}

	public class MeasuresDimBuilder : DimensionBuilder {
		public MeasuresDimBuilder( string name ) : base( name ) { }
	}

	public class SchemaDefinition {
		internal SchemaDefinition( string name, IEnumerable<QueryFieldBuilder> queryFields, IEnumerable<DimensionBuilder> dimensions ) {
			Name = name;
			QueryFields = queryFields.ToList();
			Dimensions = dimensions.ToList();
		}
		internal string Name { get; }
		internal List<QueryFieldBuilder> QueryFields { get; }
		internal List<DimensionBuilder> Dimensions { get; }
	}

	public class SchemaBuilder {
		readonly string name;
		readonly List<QueryFieldBuilder> queryFields = new List<QueryFieldBuilder>();
		public SchemaBuilder( string name ) { this.name = name; }
		public NamedCollection<DimensionBuilder> Dimensions { get; } = new NamedCollection<DimensionBuilder>();
		public void AddDimension( DimensionBuilder dimension ) { Dimensions.Add( dimension ); }
		public void AddQueryFields( params QueryFieldBuilder[] fields ) { queryFields.AddRange( fields ); }
		public SchemaDefinition BuildSchema() => new SchemaDefinition( name, queryFields, Dimensions );

		/// <summary>A query field per column; numeric columns become measures, the others attributes.</summary>
		public static SchemaBuilder AutoGenerate( string name, Dictionary<string, Type> mappings ) {
			SchemaBuilder builder = new SchemaBuilder( name );
			AttributesDimBuilder attributes = new AttributesDimBuilder( "Attributes" );
			MeasuresDimBuilder measures = new MeasuresDimBuilder( "Measures" );
			foreach ( KeyValuePair<string, Type> column in mappings ) {
				builder.AddQueryFields( new SimpleFieldBuilder( column.Key ) );
				TypeCode code = Type.GetTypeCode( column.Value );
				bool numeric = code >= TypeCode.SByte && code <= TypeCode.Decimal;
				FieldBuilder field = numeric ? ( FieldBuilder ) new MeasureBuilder( column.Key ) : new AttributeBuilder( column.Key );
				field.Expression = "=Fields!" + column.Key + ".Value";
				field.DataType = column.Value;
				( numeric ? ( DimensionBuilder ) measures : attributes ).AddField( field );
			}
			builder.AddDimension( attributes );
			builder.AddDimension( measures );
			return builder;
		}

		/// <summary>Throws where an expression refers to no query field, or a default field is not among its dimension's.</summary>
		public void Validate() {
			HashSet<string> known = new HashSet<string>( queryFields.Select( f => f.Name ) );
			IEnumerable<FieldBuilder> fields = Dimensions.SelectMany( d => d.Fields )
				.SelectMany( f => f is HierarchyBuilder h ? h.Levels.Cast<FieldBuilder>() : new[] { f } );
			foreach ( FieldBuilder field in queryFields.Concat<FieldBuilder>( fields ) )
				foreach ( string reference in Evaluator.FieldsIn( field.Expression + " " + field.CaptionExpression ) )
					if ( !known.Contains( reference ) )
						throw new InvalidOperationException( "Field '" + field.Name + "' refers to '" + reference + "', which is no query field of the schema." );
			foreach ( DimensionBuilder dimension in Dimensions )
				if ( dimension.DefaultField != null && !dimension.Fields.Contains( dimension.DefaultField ) )
					throw new InvalidOperationException( "Default field '" + dimension.DefaultField.Name + "' of dimension '" + dimension.Name + "' is not among its fields." );
		}
	}
}
