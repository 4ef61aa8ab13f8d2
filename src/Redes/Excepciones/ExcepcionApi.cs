using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Refit;

namespace Dalrazo.Redes.Excepciones
{
    /// <summary>
    /// Respuesta de error de un servicio REST, lanzada por los envoltorios bloqueantes de sus
    /// clientes Refit.
    /// </summary>
    public class ExcepcionApi : ApiException
    {
        public ExcepcionApi(HttpRequestMessage? p_peticion, HttpMethod p_metodo, string? p_contenido,
            HttpStatusCode? p_codigoDeEstado, string? p_razon, HttpResponseHeaders? p_cabeceras,
            RefitSettings p_configuracion) : base(p_peticion!, p_metodo, p_contenido,
            p_codigoDeEstado.GetValueOrDefault(), p_razon, p_cabeceras!, p_configuracion)
        {
        }
    }
}
