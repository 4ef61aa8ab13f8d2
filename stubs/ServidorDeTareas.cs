// Stand-in for the task store, the REST service that IApiTareas calls, which can't be had here:
// a small working replacement that keeps the tasks in memory while it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServidorDeTareas
{
    public static class AlmacenDeTareas
    {
        public static void Main(string[] p_args)
        {
            Crea(p_args).Run();
        }

        /// <summary>
        /// Crea el servidor con las rutas de /tareas; las tareas se guardan como JSON, con los
        /// nombres de campo de TareaBase y Tarea.
        /// </summary>
        public static WebApplication Crea(string[] p_args)
        {
            WebApplication v_app = WebApplication.CreateBuilder(p_args).Build();
            Dictionary<long, JsonObject> v_tareas = new();
            long v_ultimoCod = 0;

            v_app.MapGet("/tareas", () =>
            {
                lock (v_tareas) return Json(new JsonArray(v_tareas.Values.Select(t => (JsonNode)t.DeepClone()).ToArray()));
            });
            v_app.MapPost("/tareas", (JsonObject p_cuerpo) =>
            {
                lock (v_tareas)
                {
                    p_cuerpo["cod"] = ++v_ultimoCod;
                    p_cuerpo["fecha_creacion"] = DateTime.Now;
                    v_tareas[v_ultimoCod] = p_cuerpo;
                    return Json(p_cuerpo);
                }
            });
            v_app.MapGet("/tareas/{tarea_cod}", (long tarea_cod) =>
            {
                lock (v_tareas) return v_tareas.TryGetValue(tarea_cod, out JsonObject? v_tarea) ? Json(v_tarea) : Results.NotFound();
            });
            v_app.MapPut("/tareas/{tarea_cod}", (long tarea_cod, JsonObject p_cuerpo) =>
            {
                lock (v_tareas)
                {
                    if (!v_tareas.TryGetValue(tarea_cod, out JsonObject? v_tarea)) return Results.NotFound();
                    p_cuerpo["cod"] = tarea_cod;
                    p_cuerpo["fecha_creacion"] = v_tarea["fecha_creacion"]!.DeepClone();
                    v_tareas[tarea_cod] = p_cuerpo;
                    return Results.Ok();
                }
            });
            v_app.MapDelete("/tareas/{tarea_cod}", (long tarea_cod) =>
            {
                lock (v_tareas) return v_tareas.Remove(tarea_cod) ? Results.Ok() : Results.NotFound();
            });
            return v_app;
        }

        /// <summary>
        /// Serializa en el momento, dentro del bloqueo, para no leer una tarea mientras cambia.
        /// </summary>
        private static IResult Json(JsonNode p_nodo)
        {
            return Results.Content(p_nodo.ToJsonString(), "application/json");
        }
    }
}
