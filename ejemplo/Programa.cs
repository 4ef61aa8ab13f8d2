/*
 * Builds a web host that wires the task library into dependency injection and exposes one endpoint
 * that runs work in the background. Options are bound from the ApiTareas and TareasEncoladas
 * configuration sections. A scoped SQLite connection backs the unit of work. The ServicioDeTareas
 * key decides which task service ConfiguraServicioDeTareas registers. POST /trabajos passes the
 * request to IServicioDeTareas.EjecutaTarea with a delegate that waits and then upper-cases the
 * text, and the endpoint answers with the Tarea that this call returns.
 */
using System;
using System.Data.Common;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Dalrazo.Bd.Servicios;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Tareas.Configuraciones;
using Dalrazo.Tareas.Excepciones;
using Dalrazo.Tareas.Servicios;

namespace Ejemplo
{
    /// <summary>
    /// Las opciones de la API de tareas del host, leídas de la sección ApiTareas.
    /// </summary>
    public class OpcionesDeApiTareasDelEjemplo : OpcionesDeApiTareas
    {
    }

    /// <summary>
    /// Un trabajo: pasar Texto a mayúsculas tras esperar Segundos.
    /// </summary>
    public record PeticionDeTrabajo(string Texto, int Segundos, IServicioDeTareas.Guardado Guardado);

    /// <summary>
    /// Host de ejemplo: hace la parte del host y expone POST /trabajos, que lanza un trabajo en
    /// segundo plano y devuelve su Tarea.
    /// </summary>
    public static class Programa
    {
        public static void Main(string[] p_args)
        {
            WebApplicationBuilder v_constructor = WebApplication.CreateBuilder(p_args);
            IConfiguration v_configuracion = v_constructor.Configuration;
            IServiceCollection v_servicios = v_constructor.Services;
            v_servicios.AddHttpContextAccessor();
            v_servicios.Configure<OpcionesDeApiTareasDelEjemplo>(v_configuracion.GetSection("ApiTareas"));
            // Anything resolving IOptions<OpcionesDeApiTareas> receives the options bound from
            // ApiTareas on the previous line, because it is served from the host's derived options
            // type.
            v_servicios.AddSingleton<IOptions<OpcionesDeApiTareas>>(p => p.GetRequiredService<IOptions<OpcionesDeApiTareasDelEjemplo>>());
            // Scoped, so each scope gets its own connection from the "Bd" connection string;
            // UnidadDeTrabajo receives it in its constructor and opens it on its first Ejecuta.
            v_servicios.AddScoped<DbConnection>(_ => new SqliteConnection(v_configuracion.GetConnectionString("Bd")));
            v_servicios.AddScoped<IUnidadDeTrabajo, UnidadDeTrabajo>();
            // Both queued option types bind from the same TareasEncoladas section, so shared keys
            // apply to whichever queued service is chosen.
            v_servicios.Configure<OpcionesDeTareasEncoladasIlimitadas>(v_configuracion.GetSection("TareasEncoladas"));
            v_servicios.Configure<OpcionesDeTareasEncoladasLimitadas>(v_configuracion.GetSection("TareasEncoladas"));
            // Enum values such as the request's Guardado are read and written as names rather than
            // numbers.
            v_servicios.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));

            ProveedorDeOpcionesDeInyeccion v_proveedor = new();
            // Any other value, including a missing key, falls through to the parallel service.
            switch (v_configuracion["ServicioDeTareas"])
            {
                case "EncoladasIlimitadas":
                    v_proveedor.Tareas().Usa<ServicioDeTareasEncoladasIlimitadas>();
                    break;
                case "EncoladasLimitadas":
                    v_proveedor.Tareas().Usa<ServicioDeTareasEncoladasLimitadas>();
                    break;
                default:
                    v_proveedor.Tareas().Usa<ServicioDeTareasEnParalelo>();
                    break;
            }
            // Must follow the Usa call, since it reads the choice from the shared provider.
            v_servicios.ConfiguraServicioDeTareas(v_proveedor);

            WebApplication v_app = v_constructor.Build();
            v_app.MapPost("/trabajos", (PeticionDeTrabajo p_peticion, IServicioDeTareas p_servicioDeTareas) =>
                p_servicioDeTareas.EjecutaTarea<PeticionDeTrabajo, string>("Texto en mayúsculas", p_peticion,
                    async ValueTask<string> (CancellationToken p_token) =>
                    {
                        // The wait honours the token, so a cancellation during the delay ends the
                        // delegate before the text is checked.
                        await Task.Delay(TimeSpan.FromSeconds(p_peticion.Segundos), p_token);
                        // Null or empty text is reported as a failure with code "01" and this
                        // message, not as an unexpected exception.
                        if (string.IsNullOrEmpty(p_peticion.Texto))
                            throw new TareaFallidaException("01", "El texto está vacío");
                        // Invariant casing gives the same result on any server culture, e.g.
                        // "hola" becomes "HOLA".
                        return p_peticion.Texto.ToUpperInvariant();
                    }, p_peticion.Guardado));
            v_app.Run();
        }
    }
}
