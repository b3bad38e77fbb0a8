/*
 * Sends the game actions grouped under the Rede, Empresa, Rede_Modulos, Rede_Funcionarios and
 * Financeiro regions to the HTTP API, with one public async method per endpoint, and returns the
 * raw response body as a string. Every method follows the same path: it builds a new HttpClient
 * over ModernHttpClient's NativeMessageHandler, attaches usuario.accessToken as a Bearer header,
 * serializes an anonymous object that always carries usuario.email, and POSTs it to
 * ApiHelper.apiHost plus a fixed "/game/..." path, most of which end in a numeric id. A 401 answer
 * passes usuario and loginHelper to TryRefreshToken; if that returns true, the method calls itself
 * again with the same arguments, and if it returns false, the method returns a fixed unauthorized
 * string. Any exception inside a method becomes a fixed error string, so callers always get a
 * string back and must inspect its content instead of catching exceptions.
 */
using PriteMex.Helpers;
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PriteMex.Api
{
    partial class GameApi
    {
        #region Rede
        /// <summary>
        /// Creates a Rede from several companies. Unlike most methods here, the path carries no id,
        /// so every value, including the company id list and the chosen name, travels in the JSON
        /// body.
        /// </summary>
        public async Task<String> CriarRedeEmpresas(Models.Usuario usuario, LoginHelper loginHelper, List<int> id_empresas, string nome_rede)
        {
            // The try covers every step, including the first read of usuario.accessToken. A null
            // usuario, a failed connection or a timeout all end in the catch below and come back
            // as the error string, not as an exception.
            try
            {
                // A new client is built on each call and disposed when the using block ends, so no
                // headers are shared between calls or with the retry made after a token refresh.
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    // The token is read from usuario at this moment. The retry below builds a new
                    // client and reads it again, so whatever token usuario holds after
                    // TryRefreshToken is the one the second request sends.
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Newtonsoft writes the anonymous object's property names as the JSON keys. A
                    // list [3, 8] and the name "Norte" become
                    // {"email":...,"id_empresas":[3,8],"nome_rede":"Norte"}. With default settings
                    // a null list is written as null and an empty one as [].
                    var values = new
                    {
                        email = usuario.email,
                        id_empresas = id_empresas,
                        nome_rede = nome_rede
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    // apiHost is concatenated directly with a path that starts with a slash, so a
                    // trailing slash on apiHost would put a double slash before game.
                    string URI = ApiHelper.apiHost + "/game/criarRedeEmpresas";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        // StringContent built from a string alone sends the JSON as UTF-8 with
                        // StringContent's default text/plain media type.
                        req.Content = new StringContent(SerializedObject);

                        // With the default completion option, SendAsync finishes only after the
                        // whole body is buffered, so the later ReadAsStringAsync reads from
                        // memory.
                        var response = await WC.SendAsync(req); //POST request

                        // Only 401 gets special handling. Any other status, such as 400, 404 or
                        // 500, falls through, and its body is returned exactly as the server sent
                        // it.
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            // TryRefreshToken is called synchronously with the same usuario and
                            // loginHelper, and its bool result alone decides between retrying and
                            // giving up.
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry runs the whole method again with identical arguments
                                // and blocks on its Result, so the retry's own outcome becomes
                                // this call's return value. That outcome can be a body, the
                                // unauthorized string or the error string. A 401 inside the retry
                                // goes through the same refresh check again.
                                return CriarRedeEmpresas(usuario, loginHelper, id_empresas, nome_rede).Result;
                            }
                            else
                            {
                                // When the refresh fails, no second request is made, and the
                                // server's own 401 body is not passed on. The retorno key is
                                // unquoted, which Newtonsoft's default JObject.Parse accepts,
                                // giving retorno = "unauthorized".
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        // The body is read inside both using blocks, so the client and request are
                        // still alive while the content is read.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception type produces this same string. It differs from the 401 result
                // only in its retorno value, "error" instead of "unauthorized".
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Adds one company to an existing Rede. Both ids travel in the body and the path is fixed.
        /// For example, id_rede 4 and id_empresa 9 give {"email":...,"id_rede":4,"id_empresa":9}.
        /// </summary>
        public async Task<String> AdicionarNegocioRedeEmpresa(Models.Usuario usuario, LoginHelper loginHelper, int id_rede, int id_empresa)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email,
                        id_rede = id_rede,
                        id_empresa = id_empresa
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/adicionarNegocioRedeEmpresa";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry passes id_rede and id_empresa in signature order. Both
                                // are ints, so a swapped pair here would still compile but would
                                // post different ids.
                                return AdicionarNegocioRedeEmpresa(usuario, loginHelper, id_rede, id_empresa).Result;
                            }
                            else
                            {
                                // As above, a failed refresh returns immediately and sends nothing
                                // further.
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Posts only the email, with the company id as the last path segment. For example,
        /// id_empresa 12 posts to apiHost + "/game/getEmpresaContasParaFechar/12".
        /// </summary>
        public async Task<String> GetEmpresaContasParaFechar(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // The body for an email-only call is {"email":...}. A null email is still
                    // written, as {"email":null}.
                    var values = new
                    {
                        email = usuario.email
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    // Concatenating an int writes it in decimal, and the value is sent unchanged,
                    // so 0 gives ".../0" and -1 gives ".../-1".
                    string URI = ApiHelper.apiHost + "/game/getEmpresaContasParaFechar/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaContasParaFechar(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                // Returning here skips the retry entirely, and the caller sees the
                                // same unauthorized string every method uses.
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// The company id goes in the path, while the falencia flag goes in the body as a JSON
        /// boolean. For example, falencia true gives {"email":...,"falencia":true}.
        /// </summary>
        public async Task<String> FecharEmpresa(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, bool falencia)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email,
                        falencia = falencia
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/fecharEmpresa/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry keeps the same falencia value, so the second request
                                // asks for the same kind of closing as the first.
                                return FecharEmpresa(usuario, loginHelper, id_empresa, falencia).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        #endregion

        #region Empresa
        /// <summary>
        /// This method has the same shape as GetEmpresaContasParaFechar: only the email is in the
        /// body, and id_empresa is the final segment after
        /// "/game/getEmpresaPublicidadesAssistente/".
        /// </summary>
        public async Task<String> GetEmpresaPublicidadesAssistente(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email

                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/getEmpresaPublicidadesAssistente/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaPublicidadesAssistente(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// The company id goes in the path, and the selected service ids go in the body as a JSON
        /// array, so [2, 5] becomes "servicos_selecionados":[2,5].
        /// </summary>
        public async Task<String> PagarPublicidadesEmpresaAssistente(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, List<int> servicos_selecionados)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email,
                        servicos_selecionados = servicos_selecionados
                    };

                    // The list is serialized at this point, so later changes to it do not alter
                    // this request. The retry below re-serializes the list as it is at that
                    // moment.
                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/pagarPublicidadesEmpresaAssistente/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return PagarPublicidadesEmpresaAssistente(usuario, loginHelper, id_empresa, servicos_selecionados).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// id_empresa goes in the path, but id_ativo and the reestruturacao list go in the body.
        /// Newtonsoft serializes each Models.Estrutura from its public members with default
        /// settings, so the server sees whatever property names that model exposes.
        /// </summary>
        public async Task<String> TrocarImovelEmpresa(Models.Usuario usuario, LoginHelper loginHelper, int id_ativo, int id_empresa, List<Models.Estrutura> reestruturacao)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email,
                        id_ativo = id_ativo,
                        reestruturacao = reestruturacao
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/trocarImovelEmpresa/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry passes id_ativo before id_empresa, matching the
                                // signature. Both are ints, so a swap would compile silently.
                                return TrocarImovelEmpresa(usuario, loginHelper, id_ativo, id_empresa, reestruturacao).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        #endregion

        #region Rede_Modulos
        /// <summary>
        /// Posts only the email, with id_rede as the last segment. For example, id_rede 7 posts to
        /// ".../game/getRedeModulos/7".
        /// </summary>
        public async Task<String> GetRedeModulos(Models.Usuario usuario, LoginHelper loginHelper, int id_rede)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/getRedeModulos/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry re-reads the modules for the same id_rede with a new
                                // client.
                                return GetRedeModulos(usuario, loginHelper, id_rede).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        #endregion

        #region Rede_Funcionarios
        /// <summary>
        /// Posts only the email to "/game/getRedeCargosFuncionarios/" followed by id_rede, using
        /// the same 401 and error handling as every other method here.
        /// </summary>
        public async Task<String> GetRedeCargosFuncionarios(Models.Usuario usuario, LoginHelper loginHelper, int id_rede)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/getRedeCargosFuncionarios/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetRedeCargosFuncionarios(usuario, loginHelper, id_rede).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// id_rede goes in the path, and the position id goes in the body under the key cargo.
        /// </summary>
        public async Task<String> SearchOfertasRedeFuncionarios(Models.Usuario usuario, LoginHelper loginHelper, int id_rede, int id_cargo)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // The JSON key comes from the anonymous property name, so id_cargo 6 is sent
                    // as "cargo":6. Renaming this property would change the key the server
                    // receives.
                    var values = new
                    {
                        email = usuario.email,
                        cargo = id_cargo
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/searchOfertasRedeFuncionarios/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry repeats the search with the same id_rede and id_cargo.
                                return SearchOfertasRedeFuncionarios(usuario, loginHelper, id_rede, id_cargo).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// id_rede goes in the path, and the offer id goes in the body under the key id_oferta. For
        /// example, id_rede 2 and id_oferta 15 post {"email":...,"id_oferta":15} to
        /// ".../contratarFuncionarioRede/2".
        /// </summary>
        public async Task<String> ContratarFuncionarioRede(Models.Usuario usuario, LoginHelper loginHelper, int id_rede, int id_oferta)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email,
                        id_oferta = id_oferta
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/contratarFuncionarioRede/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // After a 401 and a successful refresh, the same hiring request is
                                // posted a second time with the same id_oferta.
                                return ContratarFuncionarioRede(usuario, loginHelper, id_rede, id_oferta).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// This mirrors ContratarFuncionarioRede: id_rede goes in the path, and the employee id
        /// goes in the body under id_funcionario.
        /// </summary>
        public async Task<String> DemitirFuncionarioRede(Models.Usuario usuario, LoginHelper loginHelper, int id_rede, int id_funcionario)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email,
                        id_funcionario = id_funcionario
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/demitirFuncionarioRede/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // As with hiring, a successful refresh leads to the same dismissal
                                // request being posted again.
                                return DemitirFuncionarioRede(usuario, loginHelper, id_rede, id_funcionario).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        #endregion

        #region Financeiro

        /// <summary>
        /// Posts only the email to "/game/getRedeEmpresasFinanceiro/" followed by id_rede, and
        /// returns the body as received.
        /// </summary>
        public async Task<String> GetRedeEmpresasFinanceiro(Models.Usuario usuario, LoginHelper loginHelper, int id_rede)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/getRedeEmpresasFinanceiro/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetRedeEmpresasFinanceiro(usuario, loginHelper, id_rede).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// The server path is transferirDinheiroRedeEmpresas, not a name matching the method, so
        /// searching the routes for TransferirValor will not find it.
        /// </summary>
        public async Task<String> TransferirValorRedeEmpresas(Models.Usuario usuario, LoginHelper loginHelper, int id_rede, float valor, string tipo_transferencia)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Newtonsoft writes the float valor with invariant culture and a dot
                    // separator, so 1250.5f becomes 1250.5. tipo_transferencia is sent as a JSON
                    // string, or as null when it is null.
                    var values = new
                    {
                        email = usuario.email,
                        valor = valor,
                        tipo_transferencia = tipo_transferencia
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/transferirDinheiroRedeEmpresas/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry sends the same valor and tipo_transferencia again.
                                return TransferirValorRedeEmpresas(usuario, loginHelper, id_rede, valor, tipo_transferencia).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Posts only the email, with id_rede as the final segment of
        /// "/game/getRedeEmpresasContasAPagar/".
        /// </summary>
        public async Task<String> GetRedeEmpresasContasAPagar(Models.Usuario usuario, LoginHelper loginHelper, int id_rede)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/getRedeEmpresasContasAPagar/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetRedeEmpresasContasAPagar(usuario, loginHelper, id_rede).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// This is identical to GetRedeEmpresasContasAPagar apart from the path, which ends in
        /// Assistente before the id_rede segment.
        /// </summary>
        public async Task<String> GetRedeEmpresasContasAPagarAssistente(Models.Usuario usuario, LoginHelper loginHelper, int id_rede)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/getRedeEmpresasContasAPagarAssistente/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry calls this Assistente method, not the plain one, so
                                // the second request goes to the same path as the first.
                                return GetRedeEmpresasContasAPagarAssistente(usuario, loginHelper, id_rede).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// The bill id is sent under the key conta, and id_rede stays in the path. For example,
        /// id_rede 3 and id_conta 41 post {"email":...,"conta":41} to
        /// ".../pagarContaRedeEmpresas/3".
        /// </summary>
        public async Task<String> PagarContaRedeEmpresas(Models.Usuario usuario, LoginHelper loginHelper, int id_rede, int id_conta)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var values = new
                    {
                        email = usuario.email,
                        conta = id_conta
                    };

                    string SerializedObject = Newtonsoft.Json.JsonConvert.SerializeObject(values);
                    string URI = ApiHelper.apiHost + "/game/pagarContaRedeEmpresas/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, URI))
                    {

                        req.Content = new StringContent(SerializedObject);

                        var response = await WC.SendAsync(req); //POST request

                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // A successful refresh posts the same payment request again, with
                                // the same id_conta.
                                return PagarContaRedeEmpresas(usuario, loginHelper, id_rede, id_conta).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // As in every method here, any exception, including one raised while reading the
                // body, returns the error string.
                return "{retorno:\"error\"}";
            }
        }
        #endregion
    }
}
