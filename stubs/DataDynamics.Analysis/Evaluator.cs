// Stand-in for the outside pivot library: evaluates the expression forms that Form1 writes, after
// the leading "=": Fields!Name.Value, string literals, "&" joining text, and calls of CDate, Year,
// Month, Day, MonthName and DatePart handed on to Microsoft.VisualBasic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace DataDynamics.Analysis.Schema {
	internal class Evaluator {
		readonly string[] tokens;
		readonly IDictionary<string, object> fields;
		int position;

		Evaluator( string expression, IDictionary<string, object> fields ) {
			tokens = Regex.Matches( expression.TrimStart( '=' ), "\"[^\"]*\"|[\\w.!]+|\\S" ).Cast<Match>().Select( m => m.Value ).ToArray();
			this.fields = fields;
		}

		/// <summary>The value of the expression over a row's fields; an empty field is null.</summary>
		internal static object Evaluate( string expression, IDictionary<string, object> fields ) {
			Evaluator evaluator = new Evaluator( expression, fields );
			object value = evaluator.Join();
			if ( evaluator.position < evaluator.tokens.Length )
				throw new FormatException( "Unexpected '" + evaluator.tokens[ evaluator.position ] + "' in " + expression );
			return value;
		}

		/// <summary>The names that the expression refers to with Fields!Name.Value.</summary>
		internal static IEnumerable<string> FieldsIn( string expression ) =>
			Regex.Matches( expression, "Fields!(\\w+)\\.Value" ).Cast<Match>().Select( m => m.Groups[ 1 ].Value );

		bool Next( string token ) {
			if ( position >= tokens.Length || tokens[ position ] != token )
				return false;
			position++;
			return true;
		}

		object Join() {
			object value = Term();
			while ( Next( "&" ) )
				value = Convert.ToString( value ) + Convert.ToString( Term() );
			return value;
		}

		object Term() {
			if ( position >= tokens.Length )
				throw new FormatException( "The expression ends too soon" );
			string token = tokens[ position++ ];
			if ( token[ 0 ] == '"' )
				return token.Substring( 1, token.Length - 2 );
			if ( token.StartsWith( "Fields!" ) && token.EndsWith( ".Value" ) )
				return fields[ token.Substring( 7, token.Length - 13 ) ];
			if ( token.StartsWith( "DateInterval." ) )
				return Enum.Parse( typeof( DateInterval ), token.Substring( 13 ) );
			if ( !Next( "(" ) )
				throw new FormatException( "Unknown term '" + token + "'" );
			List<object> args = new List<object> { Join() };
			while ( Next( "," ) )
				args.Add( Join() );
			if ( !Next( ")" ) )
				throw new FormatException( "Missing ')' after " + token );
			switch ( token ) {
				case "CDate": return Conversions.ToDate( args[ 0 ] );
				case "Year": return DateAndTime.Year( Conversions.ToDate( args[ 0 ] ) );
				case "Month": return DateAndTime.Month( Conversions.ToDate( args[ 0 ] ) );
				case "Day": return DateAndTime.Day( Conversions.ToDate( args[ 0 ] ) );
				case "MonthName": return DateAndTime.MonthName( Conversions.ToInteger( args[ 0 ] ) );
				case "DatePart": return DateAndTime.DatePart( ( DateInterval ) args[ 0 ], Conversions.ToDate( args[ 1 ] ) );
			}
			throw new FormatException( "Unknown function '" + token + "'" );
		}
	}
}
