using System;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Refit;
using Dalrazo.Bd.Servicios;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Tareas.Configuraciones;
using Dalrazo.Tareas.Modelos;
using Dalrazo.Tareas.Servicios;
using ServidorDeTareas;

namespace Dalrazo.Pruebas
{
    public class OpcionesDePrueba : OpcionesDeApiTareas
    {
    }

    /// <summary>
    /// Lo que un host pone alrededor de la biblioteca, contra el almacén de stubs/ en un puerto
    /// de loopback que se arranca una sola vez.
    /// </summary>
    public static class Entorno
    {
        private static readonly Lazy<string> url = new(() =>
        {
            WebApplication v_almacen = AlmacenDeTareas.Crea(new[] {"--urls", "http://127.0.0.1:0"});
            v_almacen.Start();
            return v_almacen.Urls.First();
        });

        public static string Url => url.Value;

        /// <summary>
        /// Un host arrancado que elige T con Usa y se configura con ConfiguraServicioDeTareas.
        /// </summary>
        public static IHost CreaHost<T>(string? p_url, string p_cadenaDeConexion = "Data Source=:memory:",
            Action<IServiceCollection>? p_servicios = null) where T : class, IServicioDeTareas
        {
            HostApplicationBuilder v_constructor = Host.CreateEmptyApplicationBuilder(null);
            v_constructor.Services.AddHttpContextAccessor();
            v_constructor.Services.AddSingleton<IOptions<OpcionesDeApiTareas>>(Options.Create(new OpcionesDePrueba {Url = p_url}));
            v_constructor.Services.AddScoped<DbConnection>(_ => new SqliteConnection(p_cadenaDeConexion));
            v_constructor.Services.AddScoped<IUnidadDeTrabajo, UnidadDeTrabajo>();
            p_servicios?.Invoke(v_constructor.Services);
            ProveedorDeOpcionesDeInyeccion v_proveedor = new();
            v_proveedor.Tareas().Usa<T>();
            v_constructor.Services.ConfiguraServicioDeTareas(v_proveedor);
            IHost v_host = v_constructor.Build();
            v_host.Start();
            return v_host;
        }

        /// <summary>
        /// Como en una petición: el accesor tiene el usuario mientras se llama a EjecutaTarea.
        /// </summary>
        public static Tarea<D, R> Ejecuta<D, R>(this IHost p_host, D p_datos, Delegate p_delegado,
            IServicioDeTareas.Guardado p_guardado = IServicioDeTareas.Guardado.GuardadoPermananente)
        {
            IHttpContextAccessor v_accesor = p_host.Services.GetRequiredService<IHttpContextAccessor>();
            v_accesor.HttpContext = new DefaultHttpContext {User = new ClaimsPrincipal(new ClaimsIdentity("prueba"))};
            return p_host.Services.GetRequiredService<IServicioDeTareas>()
                .EjecutaTarea<D, R>("tarea de prueba", p_datos, p_delegado, p_guardado);
        }

        /// <summary>
        /// La tarea tal como está en el almacén, o null si no está.
        /// </summary>
        public static async Task<Tarea<object, R>?> DameDelAlmacen<R>(long p_cod)
        {
            try
            {
                return await RestService.For<IApiTareas>(Url).DameTareaAsync<object, R>(p_cod);
            }
            catch (ApiException v_ex) when (v_ex.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        /// <summary>
        /// Espera hasta que el almacén cumpla la condición, con un límite de 20 segundos.
        /// </summary>
        public static async Task<Tarea<object, R>?> EsperaAlmacen<R>(long p_cod, Func<Tarea<object, R>?, bool> p_condicion)
        {
            for (int v_intento = 0; v_intento < 200; v_intento++)
            {
                Tarea<object, R>? v_tarea = await DameDelAlmacen<R>(p_cod);
                if (p_condicion(v_tarea)) return v_tarea;
                await Task.Delay(100);
            }
            throw new TimeoutException($"La tarea {p_cod} no llegó al estado esperado");
        }
    }
}
