/*
 * Implements the IApiTareas task API over HTTP by handing each call to a Refit IRequestBuilder.
 * Every method packs its arguments into an object array, in parameter order. It then asks the
 * builder for a function keyed by the method name, the parameter types and, for generic methods,
 * the type arguments. That function is invoked with the shared HttpClient, and its result is cast
 * to the declared return type. Client and requestBuilder are set once in the constructor and used
 * by every call. Each operation appears twice with identical bodies: once as a public method and
 * once as an explicit IApiTareas implementation.
 */
using Refit;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;

#nullable enable
#pragma warning disable CS1591
namespace Refit.Implementation
{
    using global::Dalrazo.Tareas.Servicios;
    using global::System;
    using global::System.Net.Http;
    using global::System.Reflection;
    using global::System.Text.Json;
    using global::System.Threading.Tasks;

    /// <summary>
    /// Static holder whose only member is the private implementation class below.
    /// EditorBrowsable(Never) hides it from IntelliSense, DebuggerNonUserCode lets the debugger
    /// step over it, and ExcludeFromCodeCoverage keeps it out of coverage figures.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::Dalrazo.TareasRefitInternalGenerated.Preserve]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal static class Generated
    {
        [ExcludeFromCodeCoverage]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Dalrazo.TareasRefitInternalGenerated.Preserve]
        [global::System.Diagnostics.DebuggerNonUserCode]
        private partial class DalrazoTareasServiciosIApiTareas
            : global::Dalrazo.Tareas.Servicios.IApiTareas
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Produces the per-method request functions. It is readonly, so only the constructor
            /// sets it. Nothing checks it for null, so a null builder fails with a
            /// NullReferenceException on the first API call rather than at construction.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public DalrazoTareasServiciosIApiTareas(HttpClient client, IRequestBuilder requestBuilder)
            {
                // The same HttpClient instance is passed to every request function, so its base
                // address and default headers apply to all calls made through this object.
                Client = client;
                // Stored without validation; the builder decides how each interface method maps to
                // an HTTP request.
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<object,object>[]>> DameTareasObsevable()
            {
                // Empty because the method takes no parameters. The array must stay in step with
                // the parameter-type array on the next line.
                var arguments = new object[] {  };
                // The lookup goes by this string together with the parameter-type array. Renaming
                // the interface method without changing the string, or changing its parameters
                // without changing the array, breaks the lookup.
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareasObsevable", new global::System.Type[] {  });
                // The function returns object, so this cast is where a mismatch between the
                // builder's result and the declared return type would surface, as an
                // InvalidCastException.
                return (global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<object,object>[]>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<object,object>[]> DameTareasAsync()
            {
                var arguments = new object[] {  };
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareasAsync", new global::System.Type[] {  });
                // Unlike the observable variant, the Task yields the array of Tarea<object,object>
                // itself, with no ApiResponse wrapper around it.
                return (global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<object,object>[]>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>> CreaTareaObsevable<D, R>(global::Dalrazo.Tareas.Modelos.TareaBase<D,R> p_cuerpo)
            {
                // The body object is the only argument; whatever TareaBase<D,R> the caller passes
                // goes to the builder unchanged.
                var arguments = new object[] { p_cuerpo };
                // The second Type array carries the closed type arguments so the builder can
                // resolve the generic method. For example, CreaTareaObsevable<string,int> passes
                // parameter type TareaBase<string,int> and type arguments {string, int}.
                var func = requestBuilder.BuildRestResultFuncForMethod("CreaTareaObsevable", new global::System.Type[] { typeof(global::Dalrazo.Tareas.Modelos.TareaBase<D,R>), }, new global::System.Type[] {typeof(D),typeof(R), });
                // The closed D and R also fix the response type, so the caller gets back
                // Tarea<D,R> with the same type arguments it sent.
                return (global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<D,R>> CreaTareaAsync<D, R>(global::Dalrazo.Tareas.Modelos.TareaBase<D,R> p_cuerpo)
            {
                var arguments = new object[] { p_cuerpo };
                // Built the same way as the observable variant; only the method name and the Task
                // return type differ.
                var func = requestBuilder.BuildRestResultFuncForMethod("CreaTareaAsync", new global::System.Type[] { typeof(global::Dalrazo.Tareas.Modelos.TareaBase<D,R>), }, new global::System.Type[] {typeof(D),typeof(R), });
                return (global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.IObservable<ApiResponse<string>> ModificaTareaObsevable<D, R>(long p_tarea_cod, global::Dalrazo.Tareas.Modelos.TareaBase<D,R> p_cuerpo)
            {
                // Order matters: the code comes first and the body second, matching the {long,
                // TareaBase<D,R>} order of the type array. The long is boxed into the object
                // array.
                var arguments = new object[] { p_tarea_cod, p_cuerpo };
                var func = requestBuilder.BuildRestResultFuncForMethod("ModificaTareaObsevable", new global::System.Type[] { typeof(long), typeof(global::Dalrazo.Tareas.Modelos.TareaBase<D,R>), }, new global::System.Type[] {typeof(D),typeof(R), });
                // The response body is exposed as a string inside ApiResponse rather than as a
                // Tarea.
                return (global::System.IObservable<ApiResponse<string>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task ModificaTareaAsync<D, R>(long p_tarea_cod, global::Dalrazo.Tareas.Modelos.TareaBase<D,R> p_cuerpo)
            {
                var arguments = new object[] { p_tarea_cod, p_cuerpo };
                var func = requestBuilder.BuildRestResultFuncForMethod("ModificaTareaAsync", new global::System.Type[] { typeof(long), typeof(global::Dalrazo.Tareas.Modelos.TareaBase<D,R>), }, new global::System.Type[] {typeof(D),typeof(R), });
                // Cast to the non-generic Task, so the caller can await completion but receives no
                // value from the response.
                return (global::System.Threading.Tasks.Task)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<object,object>>> DameTareaObsevable(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                // This overload shares its name with the generic DameTareaObsevable<D,R>. The two
                // are told apart only by the type-argument array: it is absent here and present in
                // the generic version.
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareaObsevable", new global::System.Type[] { typeof(long), });
                return (global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<object,object>>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<object,object>> DameTareaAsync(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                // Without type arguments, the task comes back as Tarea<object,object>, so the
                // payload and result fields are not typed.
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareaAsync", new global::System.Type[] { typeof(long), });
                return (global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<object,object>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>> DameTareaObsevable<D, R>(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                // Same name and parameter types as the non-generic overload. Passing {D, R} is
                // what selects the generic method, and it yields a Tarea<D,R> typed as the caller
                // asked.
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareaObsevable", new global::System.Type[] { typeof(long), }, new global::System.Type[] {typeof(D),typeof(R), });
                return (global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<D,R>> DameTareaAsync<D, R>(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                // For example, DameTareaAsync<string,int>(5) boxes 5 as a long and passes type
                // arguments {string, int}.
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareaAsync", new global::System.Type[] { typeof(long), }, new global::System.Type[] {typeof(D),typeof(R), });
                return (global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.IObservable<ApiResponse<string>> EliminaTareaObservable(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                // The string follows this method's own spelling, "EliminaTareaObservable", which
                // differs from the "Obsevable" used by the other methods. It must stay exactly as
                // the interface declares it.
                var func = requestBuilder.BuildRestResultFuncForMethod("EliminaTareaObservable", new global::System.Type[] { typeof(long), });
                return (global::System.IObservable<ApiResponse<string>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task EliminaTareaAsync(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                var func = requestBuilder.BuildRestResultFuncForMethod("EliminaTareaAsync", new global::System.Type[] { typeof(long), });
                // Like ModificaTareaAsync, deletion returns a plain Task with no result value.
                return (global::System.Threading.Tasks.Task)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<object,object>[]>> global::Dalrazo.Tareas.Servicios.IApiTareas.DameTareasObsevable()
            {
                // Explicit IApiTareas implementation with the same body as the public method.
                // Calls made through an IApiTareas reference reach this version, so any change
                // must be repeated in both places.
                var arguments = new object[] {  };
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareasObsevable", new global::System.Type[] {  });
                return (global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<object,object>[]>>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<object,object>[]> global::Dalrazo.Tareas.Servicios.IApiTareas.DameTareasAsync()
            {
                var arguments = new object[] {  };
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareasAsync", new global::System.Type[] {  });
                return (global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<object,object>[]>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>> global::Dalrazo.Tareas.Servicios.IApiTareas.CreaTareaObsevable<D, R>(global::Dalrazo.Tareas.Modelos.TareaBase<D,R> p_cuerpo)
            {
                var arguments = new object[] { p_cuerpo };
                // Same lookup keys as the public CreaTareaObsevable, so both paths share one
                // builder entry.
                var func = requestBuilder.BuildRestResultFuncForMethod("CreaTareaObsevable", new global::System.Type[] { typeof(global::Dalrazo.Tareas.Modelos.TareaBase<D,R>), }, new global::System.Type[] {typeof(D),typeof(R), });
                return (global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<D,R>> global::Dalrazo.Tareas.Servicios.IApiTareas.CreaTareaAsync<D, R>(global::Dalrazo.Tareas.Modelos.TareaBase<D,R> p_cuerpo)
            {
                var arguments = new object[] { p_cuerpo };
                var func = requestBuilder.BuildRestResultFuncForMethod("CreaTareaAsync", new global::System.Type[] { typeof(global::Dalrazo.Tareas.Modelos.TareaBase<D,R>), }, new global::System.Type[] {typeof(D),typeof(R), });
                return (global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.IObservable<ApiResponse<string>> global::Dalrazo.Tareas.Servicios.IApiTareas.ModificaTareaObsevable<D, R>(long p_tarea_cod, global::Dalrazo.Tareas.Modelos.TareaBase<D,R> p_cuerpo)
            {
                var arguments = new object[] { p_tarea_cod, p_cuerpo };
                var func = requestBuilder.BuildRestResultFuncForMethod("ModificaTareaObsevable", new global::System.Type[] { typeof(long), typeof(global::Dalrazo.Tareas.Modelos.TareaBase<D,R>), }, new global::System.Type[] {typeof(D),typeof(R), });
                return (global::System.IObservable<ApiResponse<string>>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task global::Dalrazo.Tareas.Servicios.IApiTareas.ModificaTareaAsync<D, R>(long p_tarea_cod, global::Dalrazo.Tareas.Modelos.TareaBase<D,R> p_cuerpo)
            {
                var arguments = new object[] { p_tarea_cod, p_cuerpo };
                // The argument order and the type-array order must match the public
                // ModificaTareaAsync exactly.
                var func = requestBuilder.BuildRestResultFuncForMethod("ModificaTareaAsync", new global::System.Type[] { typeof(long), typeof(global::Dalrazo.Tareas.Modelos.TareaBase<D,R>), }, new global::System.Type[] {typeof(D),typeof(R), });
                return (global::System.Threading.Tasks.Task)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<object,object>>> global::Dalrazo.Tareas.Servicios.IApiTareas.DameTareaObsevable(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareaObsevable", new global::System.Type[] { typeof(long), });
                return (global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<object,object>>>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<object,object>> global::Dalrazo.Tareas.Servicios.IApiTareas.DameTareaAsync(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareaAsync", new global::System.Type[] { typeof(long), });
                return (global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<object,object>>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>> global::Dalrazo.Tareas.Servicios.IApiTareas.DameTareaObsevable<D, R>(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                // The type-argument array is again what separates this generic overload from the
                // non-generic one above it.
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareaObsevable", new global::System.Type[] { typeof(long), }, new global::System.Type[] {typeof(D),typeof(R), });
                return (global::System.IObservable<ApiResponse<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<D,R>> global::Dalrazo.Tareas.Servicios.IApiTareas.DameTareaAsync<D, R>(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                var func = requestBuilder.BuildRestResultFuncForMethod("DameTareaAsync", new global::System.Type[] { typeof(long), }, new global::System.Type[] {typeof(D),typeof(R), });
                return (global::System.Threading.Tasks.Task<global::Dalrazo.Tareas.Modelos.Tarea<D,R>>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.IObservable<ApiResponse<string>> global::Dalrazo.Tareas.Servicios.IApiTareas.EliminaTareaObservable(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                var func = requestBuilder.BuildRestResultFuncForMethod("EliminaTareaObservable", new global::System.Type[] { typeof(long), });
                return (global::System.IObservable<ApiResponse<string>>)func(Client, arguments);
            }

            /// <inheritdoc />
            global::System.Threading.Tasks.Task global::Dalrazo.Tareas.Servicios.IApiTareas.EliminaTareaAsync(long p_tarea_cod)
            {
                var arguments = new object[] { p_tarea_cod };
                var func = requestBuilder.BuildRestResultFuncForMethod("EliminaTareaAsync", new global::System.Type[] { typeof(long), });
                // Last explicit member; it mirrors the public EliminaTareaAsync line for line.
                return (global::System.Threading.Tasks.Task)func(Client, arguments);
            }
        }
    }
}
#pragma warning restore CS1591
#nullable restore
