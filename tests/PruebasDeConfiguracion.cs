/*
 * Checks that ConfiguraServicioDeTareas registers the service chosen with Usa both as
 * IServicioDeTareas and as the only hosted service. It also checks that once Quita clears the
 * choice, the call adds nothing to the collection.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Tareas.Configuraciones;
using Dalrazo.Tareas.Servicios;

namespace Dalrazo.Pruebas
{
    public class PruebasDeConfiguracion
    {
        [Fact]
        public void ConfiguraRegistraElServicioElegidoComoServicioHospedadoYQuitaNoRegistraNada()
        {
            ProveedorDeOpcionesDeInyeccion v_proveedor = new();
            OpcionesDeInyeccionDeTareas v_opciones = v_proveedor.Tareas();
            // Tareas returns the same options object each time, so a choice made through one
            // reference reaches ConfiguraServicioDeTareas.
            Assert.Same(v_opciones, v_proveedor.Tareas());
            v_opciones.Usa<ServicioDeTareasEnParalelo>();
            ServiceCollection v_servicios = new();
            v_servicios.AddHttpContextAccessor();
            v_servicios.ConfiguraServicioDeTareas(v_proveedor);
            using (ServiceProvider v_proveedorDeServicios = v_servicios.BuildServiceProvider())
            {
                IServicioDeTareas v_servicio = v_proveedorDeServicios.GetRequiredService<IServicioDeTareas>();
                Assert.IsType<ServicioDeTareasEnParalelo>(v_servicio);
                // One instance serves both registrations, so the hosted lifetime drives the same
                // object that receives tasks.
                Assert.Same(v_servicio, Assert.Single(v_proveedorDeServicios.GetServices<IHostedService>()));
            }

            v_opciones.Quita();
            ServiceCollection v_sinServicios = new();
            v_sinServicios.ConfiguraServicioDeTareas(v_proveedor);
            Assert.Empty(v_sinServicios);
        }
    }
}
