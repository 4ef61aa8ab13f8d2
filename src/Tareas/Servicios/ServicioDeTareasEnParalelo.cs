/*
 * Runs delegates as background jobs, each recorded as a task through IApiTareas. EjecutaTarea
 * checks the delegate's shape, creates the task on the API as the calling user, starts Funcion on
 * the thread pool without awaiting it and returns the task at once. Funcion fills the delegate's
 * parameters, awaits its ValueTask<R> and records the outcome in the shared Tarea instance,
 * persisting or deleting it according to the Guardado mode. TRACE is defined so the
 * Trace.WriteLine calls are compiled in.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Dalrazo.Tareas.Excepciones;
using Dalrazo.Tareas.Modelos;
using Dalrazo.Utilidades;

namespace Dalrazo.Tareas.Servicios
{
    public class ServicioDeTareasEnParalelo : BackgroundService, IServicioDeTareas
    {
        private readonly IServiceProvider proveedorDeServicios;
        private readonly IHttpContextAccessor contextAccesor;
        /// <summary>
        /// ExecuteAsync sets this field, and each job reads it only when its lambda runs, so a job
        /// that starts before then gets the default token, which never cancels.
        /// </summary>
        private CancellationToken tokenDeCancelacion;

        public ServicioDeTareasEnParalelo(IServiceProvider p_proveedorDeServicios, IHttpContextAccessor p_contextAccesor)
        {
            contextAccesor = p_contextAccesor;
            proveedorDeServicios = p_proveedorDeServicios;
        }
        
        public Tarea<D, R> EjecutaTarea<D, R>(string p_descripcion, D p_datos, [JetBrains.Annotations.InstantHandle] Delegate p_delegado, IServicioDeTareas.Guardado p_guardado)
        {
            // The return type must be assignable to ValueTask<R> because Funcion casts the result
            // to it. With R = int, a delegate returning ValueTask<int> passes and one returning
            // Task<int> throws.
            if (!p_delegado.Method.ReturnType.IsAssignableTo(typeof(ValueTask<R>)))
                throw new ArgumentException("El delegado debe devolver un objecto de tipo ValueTask o tipo ValueTask<"+typeof(R).Name+">", nameof(p_delegado));
            // The token parameter may sit at any position, because Funcion fills arguments by
            // type.
            if (!p_delegado.Method.GetParameters().Any(p => p.ParameterType.IsAssignableTo(typeof(CancellationToken))))
                throw new ArgumentException("El delegado debe tener un parámetro de entrada de tipo CancellationToken", nameof(p_delegado));
            
            // This scope is disposed when EjecutaTarea returns, before the job ends; Funcion
            // builds its own scope.
            using var scope = proveedorDeServicios.CreateScope();
            var v_proveedorDeServicios = scope.ServiceProvider;
            var v_contextAccesor = v_proveedorDeServicios.GetRequiredService<IHttpContextAccessor>();
            // IApiTareas resolved from this scope acts as the caller's user. During a request the
            // accessor already holds it and is left as it is, since setting it would clear the
            // request's own HttpContext. This requires an active request, because a null
            // HttpContext throws on .User.
            v_contextAccesor.HttpContext ??= new DefaultHttpContext {User = contextAccesor.HttpContext!.User};
            var v_apiTareas = v_proveedorDeServicios.GetRequiredService<IApiTareas>();
            
            // CreaTarea returns the task before the job starts, so both the caller and the job
            // know its Cod.
            var v_tarea = v_apiTareas.CreaTarea<D, R>(new (p_descripcion, p_datos, EstadoDeTarea.Pendiente, null, null, default, null));
            // With SinGuardado the record is deleted at once; the Cod can still be passed to the
            // delegate, but every later API write is skipped.
            if (p_guardado == IServicioDeTareas.Guardado.SinGuardado)
                v_apiTareas.EliminaTarea(v_tarea.Cod);
            
            // The job is not awaited. The caller gets the same Tarea instance that Funcion later
            // updates, so its state changes in place.
            // The user is read now: once the request ends, the accessor gives null.
            var v_usuario = contextAccesor.HttpContext!.User;
            // The job does not take the request's execution context, so setting the accessor in
            // Funcion does not clear the request's HttpContext.
            using (ExecutionContext.SuppressFlow())
                Task.Run(() => Funcion(v_tarea, p_delegado, p_guardado, v_usuario, tokenDeCancelacion));
            return v_tarea;
        }

        /// <summary>
        /// Runs on the thread pool with no request. A fresh scope and a DefaultHttpContext carrying
        /// p_user make the scoped services in this job act as the original caller.
        /// </summary>
        private async Task Funcion<D, R>(Tarea<D, R> p_tarea, Delegate p_delegado, IServicioDeTareas.Guardado p_guardado, System.Security.Claims.ClaimsPrincipal p_user, CancellationToken p_token)
        {
            using var v_scope = proveedorDeServicios.CreateScope();
            IServiceProvider v_proveedorDeServicios = v_scope.ServiceProvider;
            var v_contextAccessor = v_proveedorDeServicios.GetRequiredService<IHttpContextAccessor>();
            v_contextAccessor.HttpContext = new DefaultHttpContext {User = p_user};
            var v_apiTareas = v_proveedorDeServicios.GetRequiredService<IApiTareas>();
            try
            {
                p_tarea.Estado = EstadoDeTarea.EnEjecucion;
                p_tarea.FechaInicio = DateTime.Now;
                // The task is saved as EnEjecucion so that readers of the API can see the job has
                // started.
                if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);

                // Arguments are bound by type in declared order. A CancellationToken gets the stop
                // token, a parameter assignable to Int64 gets the Cod, and any other type is
                // resolved from this scope, giving null if it is not registered. For example,
                // (CancellationToken ct, long cod, IApiTareas api) receives the token, the Cod and
                // this scope's client.
                var v_parametros = p_delegado.Method.GetParameters().Select(p =>
                {
                    if (p.ParameterType.IsAssignableTo(typeof(CancellationToken))) return p_token;
                    if (p.ParameterType.IsAssignableTo(typeof(Int64))) return p_tarea.Cod;
                    return v_proveedorDeServicios.GetService(p.ParameterType);
                }).ToArray();
                // DynamicInvoke wraps an exception thrown synchronously by a non-async delegate in
                // TargetInvocationException, so it reaches the generic catch; an async delegate's
                // exceptions are stored in its ValueTask and come out unwrapped at the await.
                object? v_delegado = p_delegado.DynamicInvoke(v_parametros);
                var v_resultado = await (ValueTask<R>)v_delegado!;
                p_tarea.Estado = EstadoDeTarea.Finalizada;
                p_tarea.FechaFin = DateTime.Now;
                p_tarea.Resultado = v_resultado;
                if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);
                // GuardadoHastaFinalizarCorrectamente deletes the record only after success; after
                // an interruption or failure it stays on the API.
                if (p_guardado == IServicioDeTareas.Guardado.GuardadoHastaFinalizarCorrectamente)
                    v_apiTareas.EliminaTarea(p_tarea.Cod);
                Trace.WriteLine($"Tarea '{p_tarea.Descripcion}' finalizada: '{p_tarea.Resultado}'");
            }
            catch (TareaInterrumpidaException v_ex)
            {
                Trace.WriteLine($"Tarea '{p_tarea.Descripcion}' interrumpida: {v_ex.Message}");
                p_tarea.Estado = EstadoDeTarea.Interrumpida;
                p_tarea.FechaFin = DateTime.Now;
                // The partial result is kept only when the exception is a
                // TareaInterrumpidaException<R>. With R = int, throwing
                // TareaInterrumpidaException<string> leaves Resultado at 0.
                p_tarea.Resultado = v_ex is TareaInterrumpidaException<R> v_exParcial ? v_exParcial.ResultadoParcial : default;
                if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);
            }
            catch (TareaFallidaException v_ex)
            {
                Trace.WriteLine($"Tarea '{p_tarea.Descripcion}' fallida: {v_ex.Message}");
                p_tarea.Estado = EstadoDeTarea.Fallida;
                p_tarea.FechaFin = DateTime.Now;
                p_tarea.Resultado = v_ex is TareaFallidaException<R> v_exParcial ? v_exParcial.ResultadoParcial : default;
                p_tarea.Error = new ()
                {
                    Mensaje = v_ex.Message,
                    Codigo = v_ex.CodigoDeError,
                    Detalle = v_ex.StackTrace,
                };
                if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);
            }
            catch (Exception v_ex)
            {
                // Every other exception lands here with code ErrorInesperado, including one thrown
                // by ModificaTarea or EliminaTarea after a successful run. Resultado is not
                // changed.
                v_ex.Trazar();
                Trace.WriteLine($"Tarea '{p_tarea.Descripcion}' fallida");
                p_tarea.Estado = EstadoDeTarea.Fallida;
                p_tarea.FechaFin = DateTime.Now;
                p_tarea.Error = new ()
                {
                    Mensaje = v_ex.Message,
                    Codigo = TareaFallidaException.ErrorInesperado,
                    Detalle = v_ex.StackTrace,
                };
                if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);
            }
            finally
            {
                // GuardadoHastaFinalizar deletes the record however the job ends, after the
                // success path or the catch blocks have saved the final state.
                if (p_guardado == IServicioDeTareas.Guardado.GuardadoHastaFinalizar)
                    v_apiTareas.EliminaTarea(p_tarea.Cod);
            }
        }
        
        /// <summary>
        /// The host's stopping token is only stored here, and a completed task is returned at once;
        /// jobs are started by EjecutaTarea, not by this method.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken p_tokenDeCancelacion)
        {
            try
            {
                tokenDeCancelacion = p_tokenDeCancelacion;
            }
            catch (Exception v_ex)
            {
                v_ex.Trazar();
                Trace.WriteLine("Error inesperado en ServicioDeTareasEnParalelo");
            }
            return Task.CompletedTask;
        }
    }
}
