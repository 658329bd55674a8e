#pragma warning disable CS0618, SYSLIB0020 // Type or member is obsolete
namespace Dapper.AOT
{
    /// <summary>
    /// Every method here is an IDbConnection extension. Each asserts the exact call shape it was
    /// bound to and then passes CommandType.Text, whatever the caller supplied.
    /// </summary>
    internal static class DapperAotInterceptors
    {
        /// <summary>
        /// Execute parameterized SQL
        /// </summary>
        /// <returns>Number of rows affected</returns>
        /// <remarks>https://github.com/DapperLib/Dapper/tree/main/Dapper.AOT/readme.md</remarks>
        [global::System.Runtime.CompilerServices.CallSiteLocation("/_/app/APPBenchmark/Benchmark/Dapper/DapperAotSourceGen.cs", 46, 48)]
        internal static int Execute0(
            this global::System.Data.IDbConnection cnn,
            string sql,
            object param,
            global::System.Data.IDbTransaction transaction,
            int? commandTimeout,
            global::System.Data.CommandType? commandType)
        {
            // The Debug.Assert checks compile away in builds without DEBUG defined, so release
            // builds do not verify the blank-SQL, command-type or parameter expectations.
            global::System.Diagnostics.Debug.Assert(!string.IsNullOrWhiteSpace(sql), "!string.IsNullOrWhiteSpace(sql)");
            // A null commandType falls back to GetCommandType(sql) for this check only; the call
            // below passes CommandType.Text whatever commandType holds.
            global::System.Diagnostics.Debug.Assert((commandType ?? global::Dapper.DapperAotExtensions.GetCommandType(sql)) == global::System.Data.CommandType.Text, "(commandType ?? global::Dapper.DapperAotExtensions.GetCommandType(sql)) == global::System.Data.CommandType.Text");
            // This call site passes no parameter object, which is why the simple factory below is
            // enough.
            global::System.Diagnostics.Debug.Assert(param == null, "param is null");
            // A null commandTimeout becomes 0 through GetValueOrDefault. The simple factory binds
            // nothing, param (asserted null) is passed on to Execute, and Execute's result, the
            // affected-row count, is returned.
            return global::Dapper.DapperAotExtensions.Command<object>(cnn, transaction, sql, global::System.Data.CommandType.Text, commandTimeout.GetValueOrDefault(), DefaultCommandFactory).Execute(param);
        }

        /// <summary>
        /// Execute parameterized SQL
        /// </summary>
        /// <returns>Number of rows affected</returns>
        /// <remarks>https://github.com/DapperLib/Dapper/tree/main/Dapper.AOT/readme.md</remarks>
        [global::System.Runtime.CompilerServices.CallSiteLocation("/_/app/APPBenchmark/Benchmark/Dapper/DapperAotSourceGen.cs", 59, 37)]
        internal static int Execute1(
            this global::System.Data.IDbConnection cnn,
            string sql,
            object param,
            global::System.Data.IDbTransaction transaction,
            int? commandTimeout,
            global::System.Data.CommandType? commandType)
        {
            global::System.Diagnostics.Debug.Assert(!string.IsNullOrWhiteSpace(sql), "!string.IsNullOrWhiteSpace(sql)");
            global::System.Diagnostics.Debug.Assert((commandType ?? global::Dapper.DapperAotExtensions.GetCommandType(sql)) == global::System.Data.CommandType.Text, "(commandType ?? global::Dapper.DapperAotExtensions.GetCommandType(sql)) == global::System.Data.CommandType.Text");
            // This call site always passes a parameter object, so CommandFactory0 has values to
            // bind.
            global::System.Diagnostics.Debug.Assert(param != null, "param is not null");
            // The cast throws InvalidCastException for a non-null param of any other type.
            // CommandFactory0.Instance then turns the object's properties into five input
            // parameters.
            return global::Dapper.DapperAotExtensions.Command<global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco>(cnn, transaction, sql, global::System.Data.CommandType.Text, commandTimeout.GetValueOrDefault(), CommandFactory0.Instance).Execute((global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco)param);
        }

        /// <summary>
        /// Execute a buffered query that returns a typed result
        /// </summary>
        /// <returns>A sequence of data of <typeparamref name="T" />.</returns>
        /// <remarks>https://github.com/DapperLib/Dapper/tree/main/Dapper.AOT/readme.md</remarks>
        [global::System.Runtime.CompilerServices.CallSiteLocation("/_/app/APPBenchmark/Benchmark/Dapper/DapperAotSourceGen.cs", 68, 46)]
        internal static global::System.Collections.Generic.IEnumerable<global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco> Query2(
            this global::System.Data.IDbConnection cnn,
            string sql,
            object param,
            global::System.Data.IDbTransaction transaction,
            bool buffered,
            int? commandTimeout,
            global::System.Data.CommandType? commandType)
        {
            global::System.Diagnostics.Debug.Assert(!string.IsNullOrWhiteSpace(sql), "!string.IsNullOrWhiteSpace(sql)");
            global::System.Diagnostics.Debug.Assert((commandType ?? global::Dapper.DapperAotExtensions.GetCommandType(sql)) == global::System.Data.CommandType.Text, "(commandType ?? global::Dapper.DapperAotExtensions.GetCommandType(sql)) == global::System.Data.CommandType.Text");
            // buffered is only asserted. The call below always takes the buffered path, whatever
            // value is passed.
            global::System.Diagnostics.Debug.Assert(buffered, "buffered is true");
            global::System.Diagnostics.Debug.Assert(param == null, "param is null");
            // There are no parameters, so the simple factory is used. RowFactory0.Instance turns
            // each row into a PessoaBanco.
            return global::Dapper.DapperAotExtensions.Command<object>(cnn, transaction, sql, global::System.Data.CommandType.Text, commandTimeout.GetValueOrDefault(), DefaultCommandFactory).QueryBuffered(param, RowFactory0.Instance);
        }

        /// <summary>
        /// Returns CommandFactory.Simple on each access. It is used by the parameterless calls,
        /// where there is nothing to bind.
        /// </summary>
        private static global::Dapper.CommandFactory<object> DefaultCommandFactory => global::Dapper.CommandFactory.Simple;

        /// <summary>
        /// Maps rows to PessoaBanco for Query2. Tokens 0 to 4 mean a column whose type exactly
        /// matches the property, read with a typed getter. Tokens 5 to 9 mean the same properties
        /// but another column type, read through RowFactory.GetValue. -1 means no property matches.
        /// The private constructor leaves Instance as the only object.
        /// </summary>
        private sealed class RowFactory0 : global::Dapper.RowFactory<global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco>
        {
            private RowFactory0() { }
            /// <summary>
            /// Writes tokens[i] for the column at columnOffset + i, so tokens.Length sets how many
            /// columns are examined. Example: columns Id (int), Nome (string) and Idade (long) at
            /// offset 0 give tokens 0, 1 and 8. Idade matches by name but not by type, so it gets
            /// the converting token. It returns null, and Read does not use its state argument.
            /// </summary>
            public override object Tokenize(global::System.Data.Common.DbDataReader reader, global::System.Span<int> tokens, int columnOffset)
            {
                for (int i = 0; i < tokens.Length; ++i)
                {
                    int token = -1; // not matched
                    var name = reader.GetName(columnOffset);
                    var type = reader.GetFieldType(columnOffset);
                    // Each case compares the hash of the column name first, and its when clause
                    // then confirms the name with NormalizedEquals, so two names that share a hash
                    // are not mixed up.
                    switch (RowFactory.NormalizedHash(name))
                    {
                        case 926444256 when RowFactory.NormalizedEquals(name, "id"):
                            // An exact int column gets the direct token 0. Any other field type
                            // for Id gets 5, which makes Read convert the value instead.
                            token = type == typeof(int)
                                ? 0
                                : 5;
                            break;
                        case 2645550448 when RowFactory.NormalizedEquals(name, "nome"):
                            token = type == typeof(string)
                                ? 1
                                : 6;
                            break;
                        case 2324124615 when RowFactory.NormalizedEquals(name, "email"):
                            token = type == typeof(string)
                                ? 2
                                : 7;
                            break;
                        case 1105001872 when RowFactory.NormalizedEquals(name, "idade"):
                            token = type == typeof(int)
                                ? 3
                                : 8;
                            break;
                        case 2598357239 when RowFactory.NormalizedEquals(name, "estado"):
                            token = type == typeof(string)
                                ? 4
                                : 9;
                            break;
                    }
                    // Unmatched columns keep -1. Read has no case for -1, so it ignores them but
                    // still moves past them.
                    tokens[i] = token;
                    // The offset advances with i so that each token stays lined up with its own
                    // column.
                    ++columnOffset;
                }
                return null;
            }
            /// <summary>
            /// Walks the tokens in the order Tokenize wrote them, starting from the same
            /// columnOffset, so token k describes column columnOffset + k. A property with no
            /// matching column keeps its default: 0 for Id and Idade, null for the strings. If two
            /// columns map to the same property, the later column wins.
            /// </summary>
            public override global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco Read(global::System.Data.Common.DbDataReader reader, global::System.ReadOnlySpan<int> tokens, int columnOffset, object? state)
            {
                // Values are collected in locals first, and the object is built once after every
                // column is read.
                var __typed_Id = default(int);
                var __typed_Nome = default(string);
                var __typed_Email = default(string);
                var __typed_Idade = default(int);
                var __typed_Estado = default(string);
                foreach (var token in tokens)
                {
                    switch (token)
                    {
                        // Token 0 means the column was typed int, so GetInt32 reads it without
                        // conversion.
                        case 0:
                            __typed_Id = reader.GetInt32(columnOffset);
                            break;
                        // Token 5 means the column matched Id by name but not by type, so
                        // GetValue<int> converts the value.
                        case 5:
                            __typed_Id = RowFactory.GetValue<int>(reader, columnOffset);
                            break;
                        case 1:
                            __typed_Nome = reader.GetString(columnOffset);
                            break;
                        case 6:
                            __typed_Nome = RowFactory.GetValue<string>(reader, columnOffset);
                            break;
                        case 2:
                            __typed_Email = reader.GetString(columnOffset);
                            break;
                        case 7:
                            __typed_Email = RowFactory.GetValue<string>(reader, columnOffset);
                            break;
                        case 3:
                            __typed_Idade = reader.GetInt32(columnOffset);
                            break;
                        case 8:
                            __typed_Idade = RowFactory.GetValue<int>(reader, columnOffset);
                            break;
                        case 4:
                            __typed_Estado = reader.GetString(columnOffset);
                            break;
                        case 9:
                            __typed_Estado = RowFactory.GetValue<string>(reader, columnOffset);
                            break;
                    }
                    // Advanced for every token, including -1, so the position stays aligned with
                    // the columns.
                    ++columnOffset;
                }
                return new global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco
                {
                    Id = __typed_Id,
                    Nome = __typed_Nome,
                    Email = __typed_Email,
                    Idade = __typed_Idade,
                    Estado = __typed_Estado,
                };
            }
            /// <summary>
            /// One shared instance serves every query, since the class has no fields.
            /// </summary>
            internal static readonly RowFactory0 Instance = new();
        }
        /// <summary>
        /// Binds PessoaBanco properties to command parameters for Execute1. AddParameters creates
        /// them in the fixed order Id, Nome, Email, Idade, Estado. UpdateParameters writes new
        /// values into the existing collection by position, so the two orders must stay identical.
        /// </summary>
        private sealed class CommandFactory0 : global::Dapper.CommandFactory<global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco>
        {
            /// <summary>
            /// Each block creates one input parameter named after its property, with an explicit
            /// DbType, and appends it to the collection.
            /// </summary>
            public override void AddParameters(in global::Dapper.UnifiedCommand cmd, global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco args)
            {
                var ps = cmd.Parameters;
                {
                    var typed = cmd.CreateParameter();
                    typed.ParameterName = "Id";
                    typed.DbType = global::System.Data.DbType.Int32;
                    typed.Direction = global::System.Data.ParameterDirection.Input;
                    // Int properties get their value through AsValue. The string properties below
                    // use SetValueWithDefaultSize instead.
                    typed.Value = global::Dapper.CommandFactory.AsValue(args.Id);
                    ps.Add(typed);
                }
                {
                    var typed = cmd.CreateParameter();
                    typed.ParameterName = "Nome";
                    typed.DbType = global::System.Data.DbType.String;
                    typed.Direction = global::System.Data.ParameterDirection.Input;
                    global::Dapper.CommandFactory.SetValueWithDefaultSize(typed, args.Nome);
                    ps.Add(typed);
                }
                {
                    var typed = cmd.CreateParameter();
                    typed.ParameterName = "Email";
                    typed.DbType = global::System.Data.DbType.String;
                    typed.Direction = global::System.Data.ParameterDirection.Input;
                    global::Dapper.CommandFactory.SetValueWithDefaultSize(typed, args.Email);
                    ps.Add(typed);
                }
                {
                    var typed = cmd.CreateParameter();
                    typed.ParameterName = "Idade";
                    typed.DbType = global::System.Data.DbType.Int32;
                    typed.Direction = global::System.Data.ParameterDirection.Input;
                    typed.Value = global::Dapper.CommandFactory.AsValue(args.Idade);
                    ps.Add(typed);
                }
                {
                    var typed = cmd.CreateParameter();
                    typed.ParameterName = "Estado";
                    typed.DbType = global::System.Data.DbType.String;
                    typed.Direction = global::System.Data.ParameterDirection.Input;
                    global::Dapper.CommandFactory.SetValueWithDefaultSize(typed, args.Estado);
                    ps.Add(typed);
                }
            }
            /// <summary>
            /// Refreshes values on parameters that AddParameters already created, at positions 0 to
            /// 4, so the collection must still hold exactly those five in that order. Only Value is
            /// assigned, so every other setting made by AddParameters stays as it was, and strings
            /// go through AsValue here.
            /// </summary>
            public override void UpdateParameters(in global::Dapper.UnifiedCommand cmd, global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco args)
            {
                var ps = cmd.Parameters;
                ps[0].Value = global::Dapper.CommandFactory.AsValue(args.Id);
                ps[1].Value = global::Dapper.CommandFactory.AsValue(args.Nome);
                ps[2].Value = global::Dapper.CommandFactory.AsValue(args.Email);
                ps[3].Value = global::Dapper.CommandFactory.AsValue(args.Idade);
                ps[4].Value = global::Dapper.CommandFactory.AsValue(args.Estado);
            }
            /// <summary>
            /// Reports that commands from this factory may be prepared. The parameter names, order
            /// and DbTypes are the same on every call.
            /// </summary>
            public override bool CanPrepare => true;
            /// <summary>
            /// Shared instance used by Execute1; the class keeps no state.
            /// </summary>
            internal static readonly CommandFactory0 Instance = new();
        }
    }
}
