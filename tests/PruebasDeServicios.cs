/*
 * Exercises the task services end to end against the in-memory store, polling it with
 * Entorno.EsperaAlmacen until a task reaches the expected state. PruebasDeServicios covers
 * behaviour specific to each service: parallel tasks finishing after the request ends, unlimited
 * queues running in order, and a limited queue discarding what does not fit. ReglasDeTareas holds
 * rules shared by the parallel and unlimited-queue services and runs once for each through its two
 * derived classes. Those rules cover exception outcomes, Guardado modes, the HTTP context and the
 * delegate shapes that are rejected.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;
using Dalrazo.Tareas.Configuraciones;
using Dalrazo.Tareas.Excepciones;
using Dalrazo.Tareas.Modelos;
using Dalrazo.Tareas.Servicios;

namespace Dalrazo.Pruebas
{
    public class PruebasDeServicios
    {
        [Fact]
        public async Task EnParaleloFinalizaLaTareaConSuResultadoAunqueLaPeticionHayaTerminado()
        {
            using IHost v_host = Entorno.CreaHost<ServicioDeTareasEnParalelo>(Entorno.Url);
            // The delegate may take the task's Cod as its first parameter; returning it lets the
            // test match the stored result to its task.
            Tarea<string, long> v_tarea = v_host.Ejecuta<string, long>("datos",
                async ValueTask<long> (long p_cod, CancellationToken p_token) =>
                {
                    await Task.Delay(50, p_token);
                    return p_cod;
                });
            // La petición termina: el accesor deja de dar el contexto.
            v_host.Services.GetRequiredService<IHttpContextAccessor>().HttpContext = null;

            // The context was cleared before this wait, so reaching Finalizada shows the task
            // completes and stores its result without the request.
            Tarea<object, long>? v_guardada = await Entorno.EsperaAlmacen<long>(v_tarea.Cod, t => t?.Estado == EstadoDeTarea.Finalizada);
            Assert.Equal(v_tarea.Cod, v_guardada!.Resultado);
            Assert.NotNull(v_guardada.FechaInicio);
            Assert.NotNull(v_guardada.FechaFin);
        }

        [Fact]
        public async Task EncoladasIlimitadasEjecutaLasTareasUnaTrasOtraEnOrden()
        {
            using IHost v_host = Entorno.CreaHost<ServicioDeTareasEncoladasIlimitadas>(Entorno.Url);
            ConcurrentQueue<string> v_pasos = new();
            // Three tasks with data 1, 2 and 3 are submitted back to back, before any has
            // finished.
            long[] v_cods = Enumerable.Range(1, 3).Select(i => v_host.Ejecuta<int, int>(i,
                async ValueTask<int> (CancellationToken p_token) =>
                {
                    v_pasos.Enqueue($"inicio {i}");
                    await Task.Delay(50, p_token);
                    v_pasos.Enqueue($"fin {i}");
                    return i;
                }).Cod).ToArray();

            foreach (long v_cod in v_cods)
                await Entorno.EsperaAlmacen<int>(v_cod, t => t?.Estado == EstadoDeTarea.Finalizada);
            // Every start follows the previous finish, in submission order; any overlap would put
            // "inicio 2" before "fin 1".
            Assert.Equal(new[] {"inicio 1", "fin 1", "inicio 2", "fin 2", "inicio 3", "fin 3"}, v_pasos);
        }

        [Fact]
        public async Task EncoladasLimitadasDescartaLaTareaQueNoCabeEnLaCola()
        {
            using IHost v_host = Entorno.CreaHost<ServicioDeTareasEncoladasLimitadas>(Entorno.Url, p_servicios: s =>
                s.Configure<OpcionesDeTareasEncoladasLimitadas>(o =>
                {
                    // Capacity 1 in Espera mode: task 1 runs, task 2 takes the single queue slot,
                    // and task 3 has no room.
                    o.Capacidad = 1;
                    o.Modo = OpcionesDeTareasEncoladasLimitadas.ModoLimitado.Espera;
                }));
            // Asynchronous continuations keep the awaiting test code off the thread that sets the
            // result.
            TaskCompletionSource v_iniciada = new(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource v_suelta = new(TaskCreationOptions.RunContinuationsAsynchronously);
            Delegate v_espera = async ValueTask<int> (CancellationToken p_token) =>
            {
                // Signals that the task started, then holds the worker until the test releases it.
                v_iniciada.TrySetResult();
                await v_suelta.Task;
                return 0;
            };

            v_host.Ejecuta<int, int>(1, v_espera);
            // Waiting for the first task to start ensures it has left the queue, so the one slot
            // is free for task 2.
            await v_iniciada.Task;
            Assert.Equal(EstadoDeTarea.Pendiente, v_host.Ejecuta<int, int>(2, v_espera).Estado);
            Tarea<int, int> v_descartada = v_host.Ejecuta<int, int>(3, v_espera);
            // Releases every waiting delegate so the queue drains before the host is disposed.
            v_suelta.SetResult();

            // The discarded state shows at once on the returned Tarea and is also written to the
            // store.
            Assert.Equal(EstadoDeTarea.Descartada, v_descartada.Estado);
            Assert.Equal(EstadoDeTarea.Descartada, (await Entorno.DameDelAlmacen<int>(v_descartada.Cod))!.Estado);
        }
    }

    /// <summary>
    /// Las reglas que comparten los servicios que tienen su propio código de ejecución.
    /// </summary>
    public abstract class ReglasDeTareas<T> where T : class, IServicioDeTareas
    {
        /// <summary>
        /// Task.Yield makes the delegate return before throwing, so the exception arises while the
        /// task runs, not inside EjecutaTarea.
        /// </summary>
        private static Delegate Lanza(Exception p_ex) => async ValueTask<int> (CancellationToken p_token) =>
        {
            await Task.Yield();
            throw p_ex;
        };

        private static readonly Delegate correcta = async ValueTask<int> (CancellationToken p_token) =>
        {
            await Task.Yield();
            return 1;
        };

        [Fact]
        public async Task CadaExcepcionDejaSuEstadoSuResultadoParcialYSuError()
        {
            using IHost v_host = Entorno.CreaHost<T>(Entorno.Url);
            // Fallida keeps code "07", its message and partial result 5; Interrumpida keeps result
            // 3 with no error; any other exception ends Fallida with ErrorInesperado.
            long v_fallida = v_host.Ejecuta<int, int>(0, Lanza(new TareaFallidaException<int>("07", "fallo", 5))).Cod;
            long v_interrumpida = v_host.Ejecuta<int, int>(0, Lanza(new TareaInterrumpidaException<int>("parada", 3))).Cod;
            long v_inesperada = v_host.Ejecuta<int, int>(0, Lanza(new InvalidOperationException("roto"))).Cod;

            Tarea<object, int>? v_tarea = await Entorno.EsperaAlmacen<int>(v_fallida, t => t?.Estado == EstadoDeTarea.Fallida);
            Assert.Equal(("07", "fallo", 5), (v_tarea!.Error!.Codigo, v_tarea.Error.Mensaje, v_tarea.Resultado));
            v_tarea = await Entorno.EsperaAlmacen<int>(v_interrumpida, t => t?.Estado == EstadoDeTarea.Interrumpida);
            Assert.Equal(3, v_tarea!.Resultado);
            Assert.Null(v_tarea.Error);
            v_tarea = await Entorno.EsperaAlmacen<int>(v_inesperada, t => t?.Estado == EstadoDeTarea.Fallida);
            Assert.Equal(TareaFallidaException.ErrorInesperado, v_tarea!.Error!.Codigo);
        }

        [Fact]
        public async Task CadaModoDeGuardadoGuardaOEliminaLaTareaSegunComoTermina()
        {
            using IHost v_host = Entorno.CreaHost<T>(Entorno.Url);
            // Pairs each Guardado mode with success or failure. SinGuardado never reaches the
            // store. HastaFinalizarCorrectamente deletes on success and keeps a failure.
            // HastaFinalizar deletes even a failure. Permanente keeps the finished task.
            Tarea<int, int> v_sinGuardado = v_host.Ejecuta<int, int>(0, correcta, IServicioDeTareas.Guardado.SinGuardado);
            long v_correctaBorrada = v_host.Ejecuta<int, int>(0, correcta, IServicioDeTareas.Guardado.GuardadoHastaFinalizarCorrectamente).Cod;
            long v_fallidaGuardada = v_host.Ejecuta<int, int>(0, Lanza(new Exception()), IServicioDeTareas.Guardado.GuardadoHastaFinalizarCorrectamente).Cod;
            long v_fallidaBorrada = v_host.Ejecuta<int, int>(0, Lanza(new Exception()), IServicioDeTareas.Guardado.GuardadoHastaFinalizar).Cod;
            long v_permanente = v_host.Ejecuta<int, int>(0, correcta, IServicioDeTareas.Guardado.GuardadoPermananente).Cod;

            await Entorno.EsperaAlmacen<int>(v_correctaBorrada, t => t == null);
            await Entorno.EsperaAlmacen<int>(v_fallidaGuardada, t => t?.Estado == EstadoDeTarea.Fallida);
            await Entorno.EsperaAlmacen<int>(v_fallidaBorrada, t => t == null);
            await Entorno.EsperaAlmacen<int>(v_permanente, t => t?.Estado == EstadoDeTarea.Finalizada);
            // Even an unsaved task reports Finalizada on the returned object.
            Assert.Equal(EstadoDeTarea.Finalizada, v_sinGuardado.Estado);
            Assert.Null(await Entorno.DameDelAlmacen<int>(v_sinGuardado.Cod));
        }

        [Fact]
        public async Task LaPeticionConservaSuContextoHttpAlLanzarLaTareaYMientrasSeEjecuta()
        {
            using IHost v_host = Entorno.CreaHost<T>(Entorno.Url);
            IHttpContextAccessor v_accesor = v_host.Services.GetRequiredService<IHttpContextAccessor>();
            DefaultHttpContext v_peticion = new() {User = new ClaimsPrincipal(new ClaimsIdentity("prueba"))};
            v_accesor.HttpContext = v_peticion;
            long v_cod = v_host.Services.GetRequiredService<IServicioDeTareas>()
                .EjecutaTarea<int, int>("tarea de prueba", 0, correcta, IServicioDeTareas.Guardado.GuardadoPermananente).Cod;
            // Launching the task leaves the request's context on the accessor, and it is still
            // there after the task finishes.
            Assert.Same(v_peticion, v_accesor.HttpContext);

            await Entorno.EsperaAlmacen<int>(v_cod, t => t?.Estado == EstadoDeTarea.Finalizada);
            Assert.Same(v_peticion, v_accesor.HttpContext);
        }

        [Fact]
        public void RechazaUnDelegadoQueNoDevuelveValueTaskDeRONoTieneCancellationToken()
        {
            using IHost v_host = Entorno.CreaHost<T>(Entorno.Url);
            // Both shapes are rejected at submission: a Task<int> return instead of
            // ValueTask<int>, and a delegate with no CancellationToken parameter.
            Assert.Throws<ArgumentException>(() => v_host.Ejecuta<int, int>(0, async Task<int> (CancellationToken p_token) => await Task.FromResult(1)));
            Assert.Throws<ArgumentException>(() => v_host.Ejecuta<int, int>(0, async ValueTask<int> () => await Task.FromResult(1)));
        }
    }

    /// <summary>
    /// Runs every ReglasDeTareas test against the parallel service.
    /// </summary>
    public class ReglasEnParalelo : ReglasDeTareas<ServicioDeTareasEnParalelo>
    {
    }

    /// <summary>
    /// Runs every ReglasDeTareas test against the unlimited queued service.
    /// </summary>
    public class ReglasEncoladas : ReglasDeTareas<ServicioDeTareasEncoladasIlimitadas>
    {
    }
}
