using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Guarda un objeto de opciones de inyección por cada tipo, para que quien las configura y
    /// ConfiguraServicioDeTareas compartan la misma instancia.
    /// </summary>
    public class ProveedorDeOpcionesDeInyeccion
    {
        private readonly Dictionary<Type, IOpcionesDeInyeccion> opciones = new();

        /// <summary>
        /// Devuelve las opciones guardadas de tipo T, o null si no se asignaron.
        /// </summary>
        public T? Dame<T>() where T : class, IOpcionesDeInyeccion
        {
            return opciones.TryGetValue(typeof(T), out IOpcionesDeInyeccion? v_opciones) ? (T)v_opciones : null;
        }

        /// <summary>
        /// Guarda las opciones de tipo T, reemplazando las que hubiera.
        /// </summary>
        public void Asigna<T>(T p_opciones) where T : class, IOpcionesDeInyeccion
        {
            opciones[typeof(T)] = p_opciones;
        }
    }
}
