using System;
using System.Security.Claims;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Dalrazo.Tareas.Configuraciones;

namespace Dalrazo.Tareas.Servicios
{
    /// <summary>
    /// Servicio en segundo plano de Tareas tipo Asíncronas de Larga Duración
    /// </summary>
    public class ServicioDeTareasEncoladasIlimitadas : ServicioDeTareasEncoladas<OpcionesDeTareasEncoladasIlimitadas>
    {
        /// <summary>
        /// Constructor con las opciones del servicio en segundo plano (mediante un patrón de configuración IOptions) 
        /// y un proveedor de servicios normalmente configurado pero en el que se poden añadir servicios 
        /// (por defecto no setean singeltones ni scoped en la ejecución en segundo plano)
        /// </summary>
        /// <param name="p_opciones">Opciones de configuración del servicio en segundo plano</param>
        /// <param name="p_proveedorDeServicios">Proveedor de servicios normalmente configurado pero en el que se poden añadir servicios (por defecto no setean singeltones ni scoped en la ejecución en segundo plano)</param>
        /// <param name="p_contextAccesor">Accesor del contexto HTTP donde se inyectará el usuario</param>
        public ServicioDeTareasEncoladasIlimitadas(IOptions<OpcionesDeTareasEncoladasIlimitadas> p_opciones,
            IServiceProvider p_proveedorDeServicios, IHttpContextAccessor p_contextAccesor) :
            base(p_opciones, p_proveedorDeServicios, p_contextAccesor)
        {
        }

        ///<inheritdoc/>
        protected override Channel<(ClaimsPrincipal, Func<ClaimsPrincipal, CancellationToken, ValueTask>)>
            InicializaCanal(OpcionesDeTareasEncoladasIlimitadas p_opciones)
        {
            // Unbounded: TryWrite never fails while the channel is open, so memory grows with the
            // backlog.
            return Channel.CreateUnbounded<(ClaimsPrincipal, Func<ClaimsPrincipal, CancellationToken, ValueTask>)>(
                new UnboundedChannelOptions
                {
                    AllowSynchronousContinuations = p_opciones.PermitirContinuacionesSincronas,
                    SingleReader = p_opciones.ReaderUnico,
                    SingleWriter = p_opciones.WriterUnico
                });
        }
    }
}
