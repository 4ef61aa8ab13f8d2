using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Dalrazo.Tareas.Configuraciones;
using Dalrazo.Tareas.Excepciones;
using Dalrazo.Tareas.Modelos;
using Dalrazo.Utilidades;

namespace Dalrazo.Tareas.Servicios
{
    /// <summary>
    /// Servicio de tareas encoladas que permite la ejecución de tareas en segundo plano
    /// </summary>
    public abstract class ServicioDeTareasEncoladas<TOpciones> : BackgroundService, IServicioDeTareas
        where TOpciones : OpcionesDeTareasEncoladas
    {
        /// <summary>
        /// Root provider; every job run and every enqueue creates its own scope from it so scoped
        /// services are not shared.
        /// </summary>
        private readonly IServiceProvider proveedorDeServicios;
        private readonly Channel<(ClaimsPrincipal, Func<ClaimsPrincipal, CancellationToken, ValueTask>)> canal;
        private readonly IHttpContextAccessor contextAccesor;

        /// <summary>
        /// Inicializar el canal de gestión de tareas
        /// </summary>
        /// <param name="p_opciones">Opciones de configuración del servicio en segundo plano</param>
        /// <returns>Canal</returns>
        protected abstract Channel<(ClaimsPrincipal, Func<ClaimsPrincipal, CancellationToken, ValueTask>)>
            InicializaCanal(TOpciones p_opciones);

        /// <summary>
        /// Constructor con las opciones del servicio en segundo plano (mediante un patrón de configuración IOptions) 
        /// y un proveedor de servicios normalmente configurado pero en el que se poden añadir servicios 
        /// (por defecto no setean singeltones ni scoped en la ejecución en segundo plano)
        /// </summary>
        /// <param name="p_opciones">Opciones de configuración del servicio en segundo plano</param>
        /// <param name="p_proveedorDeServicios">Proveedor de servicios normalmente configurado pero en el que se poden añadir servicios (por defecto no setean singeltones ni scoped en la ejecución en segundo plano)</param>
        /// <param name="p_contextAccesor">Accesor del contexto HTTP donde se inyectará el usuario</param>
        public ServicioDeTareasEncoladas(IOptions<TOpciones> p_opciones, IServiceProvider p_proveedorDeServicios,
            IHttpContextAccessor p_contextAccesor)
        {
            contextAccesor = p_contextAccesor;
            proveedorDeServicios = p_proveedorDeServicios;
            canal = InicializaCanal(p_opciones.Value);
        }

        /// <inheritdoc/>
        public Tarea<D, R> EjecutaTarea<D, R>(string p_descripcion, D p_datos, Delegate p_delegado,
            IServicioDeTareas.Guardado p_guardado)
        {
            //Validamos que tengamos un delegado válido y un parámetro de cancelacion
            if (!p_delegado.Method.ReturnType.IsAssignableTo(typeof(ValueTask<R>)))
            {
                throw new ArgumentException(
                    $"El delegado debe devolver un objecto de tipo ValueTask o tipo ValueTask<{typeof(R).Name}>",
                    nameof(p_delegado));
            }

            if (!p_delegado.Method.GetParameters().Any(p => p.ParameterType.IsAssignableTo(typeof(CancellationToken))))
            {
                throw new ArgumentException("El delegado debe tener un parámetro de entrada de tipo CancellationToken",
                    nameof(p_delegado));
            }

            using IServiceScope v_scope = proveedorDeServicios.CreateScope();
            IServiceProvider v_proveedorDeServicios = v_scope.ServiceProvider;
            IHttpContextAccessor v_contextAccessor = v_proveedorDeServicios.GetRequiredService<IHttpContextAccessor>();
            // The scoped IApiTareas presumably reads the user from this accessor; the call throws
            // if there is no current HTTP context. During a request the accessor already holds the
            // user and is left as it is, since setting it would clear the request's HttpContext.
            v_contextAccessor.HttpContext ??= new DefaultHttpContext {User = contextAccesor.HttpContext!.User};
            IApiTareas v_apiTareas = v_proveedorDeServicios.GetRequiredService<IApiTareas>();
            
            //Creamos y guardamos la tarea en BdTareas
            Tarea<D, R> v_tarea =
                v_apiTareas.CreaTarea(new TareaBase<D, R>(p_descripcion, p_datos, EstadoDeTarea.Pendiente));
            Trace.WriteLine($"Tarea creada: {v_tarea.Descripcion}");

            //Si no hay que guardar, la eliminamos después de crearla para que el WS devuelva los valores por defecto que puede que no están escritos aún en la BD 
            if (p_guardado == IServicioDeTareas.Guardado.SinGuardado)
            {
                v_apiTareas.EliminaTarea(v_tarea.Cod);
            }
            //Creamos la función con el delegado y las opciones proporcionadas
            Func<ClaimsPrincipal, CancellationToken, ValueTask> v_funcion = DameFuncion(v_tarea, p_delegado, p_guardado);
            //Encolamos la función y la tarea si es posible
            if (canal.Writer.TryWrite((contextAccesor.HttpContext!.User, v_funcion)))
            {
                Trace.WriteLine($"Tarea encolada: {v_tarea.Descripcion}");
            }
            else
            {
                Trace.WriteLine($"Tarea no encolada: {v_tarea.Descripcion}");
                // A SinGuardado task was already deleted, so the discarded state is reported only
                // in the returned object.
                v_tarea.Estado = EstadoDeTarea.Descartada;
                if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                {
                    v_apiTareas.ModificaTarea(v_tarea.Cod, v_tarea);
                }
            }

            // Returned while still queued; the same instance is mutated later by the background
            // run, so callers may see its state change.
            return v_tarea;
        }

        /// <summary>
        /// Crea una función abstracta en base a un Delegado y los parámetros del mismo
        /// </summary>
        /// <param name="p_tarea">Función que contiene la u operaciones que componen la tarea</param>
        /// <param name="p_delegado">Delegado con la función a ejecutar en segundo plano.</param>
        /// <param name="p_guardado">Opciones de guardado de la tarea en BdTareas</param>
        /// <returns>Función abstracta</returns>
        private Func<ClaimsPrincipal, CancellationToken, ValueTask>
            DameFuncion<D, R>(Tarea<D, R> p_tarea, Delegate p_delegado, IServicioDeTareas.Guardado p_guardado)
        {
            // Runs on the background reader, outside any request, so the user captured at enqueue
            // time is replayed into a fresh scope.
            return async (p_user, p_token) =>
            {
                //Iniciamos la ejecución de la tarea 
                Trace.WriteLine($"Tarea iniciada: {p_tarea.Descripcion}");
                using IServiceScope v_scope = proveedorDeServicios.CreateScope();
                IServiceProvider v_proveedorDeServicios = v_scope.ServiceProvider;
                IHttpContextAccessor v_contextAccessor = v_proveedorDeServicios.GetRequiredService<IHttpContextAccessor>();
                v_contextAccessor.HttpContext = new DefaultHttpContext {User = p_user};
                IApiTareas v_apiTareas = v_proveedorDeServicios.GetRequiredService<IApiTareas>();
                try
                {
                    p_tarea.Estado = EstadoDeTarea.EnEjecucion;
                    p_tarea.FechaInicio = DateTime.UtcNow;
                    if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    {
                        // Every save is a blocking HTTP call that ties up the worker; with
                        // SinGuardado no call is made because the record no longer exists.
                        v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);
                    }
                    //Convertimos el delegado en una tarea ejecutable y ejecutamos su código con la inyección de dependencias necesaria
                    var v_parametros = p_delegado.Method.GetParameters()
                        .Select(p =>
                        {
                            if (p.ParameterType.IsAssignableTo(typeof(CancellationToken))) return p_token;
                            if (p.ParameterType.IsAssignableTo(typeof(long))) return p_tarea.Cod;
                            return v_proveedorDeServicios.GetService(p.ParameterType);
                        }).ToArray();
                    var v_delegado = p_delegado.DynamicInvoke(v_parametros);
                    // The cast requires exactly ValueTask<R>; a subtype accepted by the earlier
                    // IsAssignableTo check would throw InvalidCastException here and be recorded
                    // as a failure.
                    var v_resultado = await (ValueTask<R>)v_delegado!;
                    //Finalizamos correctamente la tarea 
                    p_tarea.Estado = EstadoDeTarea.Finalizada;
                    p_tarea.FechaFin = DateTime.UtcNow;
                    p_tarea.Resultado = v_resultado;
                    if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    {
                        v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);
                    }
                    // Deleted only on success; failed or interrupted tasks stay stored for
                    // inspection.
                    if (p_guardado == IServicioDeTareas.Guardado.GuardadoHastaFinalizarCorrectamente)
                    {
                        v_apiTareas.EliminaTarea(p_tarea.Cod);
                    }
                    Trace.WriteLine($"Tarea '{p_tarea.Descripcion}' finalizada: '{p_tarea.Resultado}'");
                }
                catch (TareaInterrumpidaException v_ex)
                {
                    //Finalizamos interrumpidamente la tarea 
                    Trace.WriteLine($"Tarea '{p_tarea.Descripcion}' interrumpida: {v_ex.Message}");
                    p_tarea.Estado = EstadoDeTarea.Interrumpida;
                    p_tarea.FechaFin = DateTime.UtcNow;
                    // Keeps a partial result only when the exception carries the same R; otherwise
                    // the result is reset to default.
                    p_tarea.Resultado = v_ex is TareaInterrumpidaException<R> v_exParcial
                        ? v_exParcial.ResultadoParcial
                        : default(R);
                    if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    {
                        v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);
                    }
                }
                catch (TareaFallidaException v_ex)
                {
                    //Finalizamos fallidamente la tarea 
                    Trace.WriteLine($"Tarea '{p_tarea.Descripcion}' fallida: {v_ex.Message}");
                    p_tarea.Estado = EstadoDeTarea.Fallida;
                    p_tarea.FechaFin = DateTime.UtcNow;
                    p_tarea.Resultado = v_ex is TareaFallidaException<R> v_exParcial
                        ? v_exParcial.ResultadoParcial
                        : default(R);
                    p_tarea.Error = new ErrorDeTarea
                        {Mensaje = v_ex.Message, Codigo = v_ex.CodigoDeError, Detalle = v_ex.StackTrace};
                    if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    {
                        v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);
                    }
                }
                catch (Exception v_ex)
                {
                    //Trazamos la excepción de forma completa y finalizamos fallidamente la tarea
                    v_ex.Trazar();
                    Trace.WriteLine($"Tarea '{p_tarea.Descripcion}' fallida");
                    p_tarea.Estado = EstadoDeTarea.Fallida;
                    p_tarea.FechaFin = DateTime.UtcNow;
                    // ErrorInesperado marks failures that did not come from TareaFallidaException.
                    p_tarea.Error = new ErrorDeTarea {Mensaje = v_ex.Message, Codigo = TareaFallidaException.ErrorInesperado, Detalle = v_ex.StackTrace};
                    if (p_guardado != IServicioDeTareas.Guardado.SinGuardado)
                    {
                        v_apiTareas.ModificaTarea(p_tarea.Cod, p_tarea);
                    }
                }
                finally
                {
                    // GuardadoHastaFinalizar deletes regardless of outcome, after any error has
                    // been saved.
                    if (p_guardado == IServicioDeTareas.Guardado.GuardadoHastaFinalizar)
                    {
                        v_apiTareas.EliminaTarea(p_tarea.Cod);
                    }
                }
            };
        }

        /// <summary>
        /// Método de ejecución en segundo plano
        /// </summary>
        /// <param name="p_tokenDeCancelacion">Token de cancelación</param>
        protected override async Task ExecuteAsync(CancellationToken p_tokenDeCancelacion)
        {
            try
            {
                // Jobs run one after another; a slow job delays every queued job behind it.
                await foreach ((ClaimsPrincipal, Func<ClaimsPrincipal, CancellationToken, ValueTask>) v_tarea in
                    canal.Reader.ReadAllAsync(p_tokenDeCancelacion))
                {
                    try
                    {
                        // Catches exceptions escaping a job, such as failing saves or deletes, so
                        // one job cannot stop the loop.
                        await v_tarea.Item2(v_tarea.Item1, p_tokenDeCancelacion);
                    }
                    catch (Exception v_ex)
                    {
                        v_ex.Trazar();
                        Trace.WriteLine("Error inesperado en ejecucion de tarea");
                    }
                }
            }
            catch (Exception e)
            {
                e.Trazar();
                Trace.WriteLine("Error inesperado en ServicioDeTareasEncoladas");
            }
        }
    }
}
