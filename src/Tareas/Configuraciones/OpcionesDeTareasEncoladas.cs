/*
 * Settings for queued tasks built on System.Threading.Channels. A base class holds flags that each
 * default to true, with an unbounded variant and a bounded one that adds a capacity and a
 * full-queue policy. An extension method maps that policy to BoundedChannelFullMode.
 */
using System.Threading.Channels;

namespace Dalrazo.Tareas.Configuraciones
{
    public abstract class OpcionesDeTareasEncoladas
    {
        public bool PermitirContinuacionesSincronas { get; set; } = true;
        public bool WriterUnico { get; set; } = true;
        public bool ReaderUnico { get; set; } = true;
    }

    public class OpcionesDeTareasEncoladasIlimitadas : OpcionesDeTareasEncoladas {}

    public class OpcionesDeTareasEncoladasLimitadas : OpcionesDeTareasEncoladas
    {
        /// <summary>
        /// No default is set, so Capacidad stays 0 unless it is assigned.
        /// </summary>
        public int Capacidad { get; set; }
        public ModoLimitado Modo { get; set; } = ModoLimitado.Espera;
        /// <summary>
        /// The values line up with BoundedChannelFullMode's own: Wait, DropNewest, DropOldest and
        /// DropWrite are also 0 to 3.
        /// </summary>
        public enum ModoLimitado
        {
            Espera = 0,
            EliminaMasNueva = 1,
            EliminaMasVieja = 2,
            EliminaAñadida = 3
        }
    }

    public static class ModoLimitadoExtensions
    {
        /// <summary>
        /// Each of the four named modes maps to its channel equivalent. Any other value, such as
        /// (ModoLimitado)7, throws NotImplementedException.
        /// </summary>
        public static BoundedChannelFullMode ABoundedChannelFullMode(this OpcionesDeTareasEncoladasLimitadas.ModoLimitado p_modo)
        {
            return p_modo switch
            {
                OpcionesDeTareasEncoladasLimitadas.ModoLimitado.Espera => BoundedChannelFullMode.Wait,
                OpcionesDeTareasEncoladasLimitadas.ModoLimitado.EliminaMasNueva => BoundedChannelFullMode.DropNewest,
                OpcionesDeTareasEncoladasLimitadas.ModoLimitado.EliminaMasVieja => BoundedChannelFullMode.DropOldest,
                OpcionesDeTareasEncoladasLimitadas.ModoLimitado.EliminaAñadida => BoundedChannelFullMode.DropWrite,
                _ => throw new System.NotImplementedException()
            };
        }
    }
}
