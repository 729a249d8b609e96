// Stand-in for the company server: answers every .asp page the app calls from its seed data and
// records what the app sends, printing each recorded request as one line. It answers by path,
// whatever the host, so the app reaches it through HTTP_PROXY.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace CompanyServer
{
    public class Server
    {
        readonly object gate = new object();
        public JsonObject Data { get; }
        public List<JsonObject> Records { get; } = new List<JsonObject>();
        public WebApplication App { get; private set; }
        public string Address => App.Urls.First();

        public Server(JsonObject data) { Data = data; }

        public static async Task<Server> StartAsync(string url, string seedFile)
        {
            var server = new Server((JsonObject)JsonNode.Parse(File.ReadAllText(seedFile)));
            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            server.App = builder.Build();
            server.App.Map("/{**path}", (Func<HttpContext, Task<IResult>>)server.Handle);
            await server.App.StartAsync();
            return server;
        }

        public List<JsonObject> RecordsOf(string page)
        {
            lock (gate) return Records.Where(r => (string)r["page"] == page).ToList();
        }

        async Task<IResult> Handle(HttpContext context)
        {
            var page = context.Request.Path.Value.Split('/').Last().ToLowerInvariant();
            var query = context.Request.Query;
            string Value(string name) => query[name].LastOrDefault(v => !string.IsNullOrWhiteSpace(v))?.Trim();
            string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            lock (gate)
            {
                JsonArray List(string name) => (JsonArray)Data[name];
                JsonObject Of(string name) => new JsonObject { [name] = List(name).DeepClone() };
                JsonObject UserByKey(string chave) => List("users").OfType<JsonObject>().FirstOrDefault(u => (string)u["chave"] == chave);
                bool KnownId(string id) => List("users").Any(u => (string)u["id"] == id || (string)u["chave"] == id);
                switch (page)
                {
                    case "getdisp.asp": return Json(new JsonObject { ["lista"] = string.Join("*", List("devices").Select(d => (string)d)) });
                    case "disp.asp": return Json(Data["disp"].DeepClone());
                    case "localization.asp": return Json(Data["localization"].DeepClone());
                    case "eventos.asp": return Json(Of("eventos"));
                    case "quiz2.asp": return Json(Of("quiz2"));
                    case "quiz1.asp": return Json(Of("quiz1"));
                    case "labels.asp": return Json(Of("labels"));
                    case "dropsall.asp": return Json(Of("drops"));
                    case "labelsq.asp": return Json(Of("labelsq1"));
                    case "manuais.asp": return Json(Of("manuais"));
                    case "msg.asp": return Json(Of("msg"));
                    case "notify.asp": return Json(Of("notify"));
                    case "user.asp": return Json(new JsonObject { ["Users"] = List("users").DeepClone() });
                    case "login.asp":
                    case "insert.asp":
                    case "peso.asp":
                        if (!KnownId(Value("iduser"))) return Error("usuário desconhecido: " + Value("iduser"));
                        if (Value("disp") == null) return Error("dispositivo ausente");
                        if (page == "peso.asp" && Value("peso") == null) return Error("peso ausente");
                        if (page == "insert.asp" && Value("evento") == null) return Error("evento ausente");
                        return Record(page, query, null);
                    case "localizationsave.asp":
                        if (Value("disp") == null || Value("lat") == null) return Error("posição ou dispositivo ausente");
                        return Record(page, query, null);
                    case "intimemsg.asp":
                        if (Value("token") != null)
                        {
                            if (Value("disp") == null) return Error("dispositivo ausente");
                            Record(page, query, null);
                        }
                        return Json(new JsonObject { ["error"] = "" });
                    case "saveimg.asp":
                        var image = JsonNode.Parse(body == "" ? "{}" : body);
                        string key = (string)image["chave"], content = (string)image["im1"];
                        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(content)) return Error("imagem ou chave ausente");
                        Data["images"][key] = content;
                        return Record(page, query, new JsonObject { ["chave"] = key, ["bytes"] = Convert.FromBase64String(content).Length });
                    case "pass.asp":
                        var user = UserByKey(Value("iduser"));
                        if (user == null) return Error("usuário desconhecido: " + Value("iduser"));
                        if (Value("ns") == null) return Error("nova senha ausente");
                        user["pass"] = Value("ns");
                        user["resetpass"] = "Falso";
                        return Record(page, query, null);
                    case "reset.asp":
                        var resetUser = UserByKey(Value("iduser"));
                        if (resetUser == null) return Error("usuário desconhecido: " + Value("iduser"));
                        resetUser["resetpass"] = "Verdadeiro";
                        Record(page, query, null);
                        return Json(new JsonObject { ["sucess"] = "true", ["msg"] = "Pedido de nova senha registrado para " + resetUser["nome"] });
                    default:
                        if (Data["images"][page] is JsonNode stored)
                            return Results.Bytes(Convert.FromBase64String((string)stored), "image/png");
                        return Results.Json(new JsonObject { ["error"] = "página desconhecida: " + page }, statusCode: 404);
                }
            }
        }

        IResult Record(string page, IQueryCollection query, JsonObject extra)
        {
            var record = new JsonObject { ["page"] = page };
            foreach (var pair in query.Where(q => q.Key != "pwd")) record[pair.Key] = pair.Value.LastOrDefault(v => !string.IsNullOrWhiteSpace(v))?.Trim() ?? "";
            foreach (var pair in extra ?? new JsonObject()) record[pair.Key] = pair.Value?.DeepClone();
            Records.Add(record);
            Console.WriteLine("[server] " + page + " " + string.Join(" ", record.Where(p => p.Key != "page").Select(p => p.Key + "=" + p.Value)));
            return Json(new JsonObject { ["error"] = "V" });
        }

        static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

        static IResult Error(string message) => Results.Json(new JsonObject { ["error"] = message }, statusCode: 400);
    }
}
