/*
 * Records which IServicioDeTareas implementation to register and registers it on demand. Each Usa
 * call stores a generic configuration that replaces any earlier choice, and Quita clears it.
 * Configura applies whatever choice remains and does nothing when none is set. That registration
 * adds the service as a singleton, exposes the same instance as a hosted service, and adds a
 * scoped ServicioDeRutaDeApiTareas and a scoped Refit client for IApiTareas.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Refit;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Tareas.Servicios;

namespace Dalrazo.Tareas.Configuraciones
{
    
    public class OpcionesDeInyeccionDeTareas : IOpcionesDeInyeccion
    {
        /// <summary>
        /// Holds only the last choice made; while it is null, Configura registers nothing.
        /// </summary>
        private IConfiguracion? configuracion = null;

        public void Usa<T>() where T : class, IServicioDeTareas
        {
            configuracion = new Configuracion<T>(null);
        }
        public void Usa<T>(Func<IServiceProvider, T> p_servicioDeTareas) where T : class, IServicioDeTareas
        {
            configuracion = new Configuracion<T>(p_servicioDeTareas);
        }

        public void Quita()
        {
            configuracion = null;
        }
        
        internal void Configura(IServiceCollection p_servicios)
        {
            configuracion?.Configura(p_servicios);
        }
        
        private class Configuracion<T> : IConfiguracion where T : class, IServicioDeTareas
        {
            private readonly Func<IServiceProvider, T>? servicioDeTareas;

            public Configuracion(Func<IServiceProvider, T>? p_servicioDeTareas)
            {
                servicioDeTareas = p_servicioDeTareas;
            }

            public void Configura(IServiceCollection p_servicios)
            {
                // Without a factory, the container builds T through its constructor; with one, the
                // factory builds the singleton from the provider.
                if (servicioDeTareas == null)
                {
                    p_servicios.AddSingleton<IServicioDeTareas, T>();
                }
                else
                {
                    p_servicios.AddSingleton<IServicioDeTareas, T>(servicioDeTareas);
                }

                // The hosted service resolves the registered singleton rather than creating a
                // second instance, so the background host and injected callers share one object.
                p_servicios.AddHostedService(p => p.GetRequiredService<IServicioDeTareas>());
                p_servicios.AddScoped<ServicioDeRutaDeApiTareas>();
                // Each scope gets a new Refit client, built from the URL that that scope's
                // ServicioDeRutaDeApiTareas returns.
                p_servicios.AddScoped(p => RestService.For<IApiTareas>(p.GetRequiredService<ServicioDeRutaDeApiTareas>().DameUrl()));
            }
        }

        private interface IConfiguracion
        {
            void Configura(IServiceCollection p_servicios);
        }
    }
}
