/*
 * Wraps game server endpoints as async methods that return raw response text. The endpoints cover
 * purchases, showcase stock, company money transfers, bills, activity, sales reports, staff,
 * roles, job offers and the character's mailbox. Each method builds its own HttpClient with a
 * native message handler, sets a Bearer header from usuario.accessToken, serializes usuario.email
 * plus any body fields with Newtonsoft, and POSTs to ApiHelper.apiHost followed by a /game/ path
 * that carries the ids. On a 401 it calls TryRefreshToken and, if that returns true, reruns itself
 * with the same arguments. Callers always get a string: the server body for any non-401 status, or
 * one of two fixed retorno strings.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Api
{
    partial class GameApi
    {
        /// <summary>
        /// Buys quantidade units of offer id_oferta for company id_empresa. showcaseArea may be
        /// null, and the purchase is still sent in that case.
        /// </summary>
        public async Task<string> ComprarProduto(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_oferta, int quantidade, Mostruario showcaseArea)
        {
            // The try covers every step, so even a null usuario (which throws at the header line)
            // ends up as the error string rather than an exception.
            try
            {
                // A new client is created per call and disposed when the using ends. A retry
                // builds its own client instead of reusing this one.
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // These copies exist only to name the JSON keys, because anonymous-type member
                    // names become the keys. The body therefore carries "id_oferta_" and
                    // "quantidade_" with trailing underscores, and renaming these locals changes
                    // what the server receives.
                    var email = usuario.email;
                    var id_oferta_ = id_oferta;
                    var quantidade_ = quantidade;
                    // The null-conditional access yields null when no showcase area is given, so
                    // no NullReferenceException is thrown here.
                    var id_tipo_area_venda = showcaseArea?.id_tipo_area_venda;

                    // For email "x", id_oferta 7, quantidade 3 and a null showcaseArea, the result
                    // is {"email":"x","id_oferta_":7,"quantidade_":3,"id_tipo_area_venda":null}.
                    // The null is written because the default settings keep null members.
                    var json = JsonConvert.SerializeObject(new {email, id_oferta_, quantidade_, id_tipo_area_venda });

                    // The company id goes in the path, not the body. For id_empresa 5 the URL ends
                    // in /game/comprarProduto/5.
                    var url = $"{ApiHelper.apiHost}/game/comprarProduto/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        // StringContent built from a string alone is labelled text/plain with
                        // UTF-8, even though the text is JSON.
                        req.Content = new StringContent(json);

                        // No cancellation token is passed. Network failures and timeouts throw
                        // here and land in the catch.
                        var response = await WC.SendAsync(req);

                        // The && short-circuits, so TryRefreshToken runs only on a 401. The retry
                        // reads usuario.accessToken again, so it sends whatever token the refresh
                        // left on usuario.
                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            // Waits synchronously on the rerun's task. The rerun has its own
                            // catch, so this yields that call's string rather than throwing for a
                            // failed request.
                            return ComprarProduto(usuario, loginHelper, id_empresa, id_oferta, quantidade, showcaseArea).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // The two fallback strings differ in spacing: this one has a space
                            // after the colon and the error one does not. Callers should compare
                            // the parsed retorno value, not the raw text.
                            return "{retorno: \"unauthorized\"}";
                        }

                        // Every non-401 status, 4xx and 5xx included, returns the body unchanged.
                        // Success has to be read from the content itself.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including DNS failures, timeouts and a null usuario, collapses
                // into this string, so the cause is not reported to the caller.
                return "{retorno:\"error\"}";
            }

        }

        /// <summary>
        /// Changes a product's stock and prices in one sales area. The three ids go in the URL,
        /// while quantity and prices go in the body.
        /// </summary>
        public async Task<string> AlterarAreaVendaProduto(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_tipo_area_venda, int id_produto, int quantidade, double preco_custo, double preco_venda)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Projecting usuario.email gives the key "email". Newtonsoft writes whole
                    // doubles with a trailing ".0", so preco_custo 10 becomes 10.0 and preco_venda
                    // 12.5 stays 12.5.
                    var json = JsonConvert.SerializeObject(new { usuario.email, quantidade, preco_custo, preco_venda });

                    // The segment order is company, area type, then product. For ids 5, 2 and 40
                    // the URL ends in /game/alterarAreaVendaProduto/5/2/40, and swapping arguments
                    // silently targets a different record.
                    var url = $"{ApiHelper.apiHost}/game/alterarAreaVendaProduto/{id_empresa}/{id_tipo_area_venda}/{id_produto}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            // The rerun passes all eight arguments unchanged, so a refreshed token
                            // repeats exactly the same change.
                            return AlterarAreaVendaProduto(usuario, loginHelper, id_empresa, id_tipo_area_venda, id_produto, quantidade, preco_custo, preco_venda).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Moves an amount of money for company id_empresa in the direction named by
        /// tipo_transferencia. That string is sent exactly as given, and a null one is written as
        /// JSON null.
        /// </summary>
        public async Task<string> TransferirValorEmpresa(Usuario usuario, LoginHelper loginHelper, int id_empresa, float valor, string tipo_transferencia)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // valor is a float. 150.5f is written as 150.5, and a whole value such as 100f
                    // as 100.0.
                    var json = JsonConvert.SerializeObject(new { usuario.email, valor, tipo_transferencia });

                    // The endpoint path uses transferirDinheiroEmpresa, which differs from this
                    // method's name.
                    var url = $"{ApiHelper.apiHost}/game/transferirDinheiroEmpresa/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            // Rerunning a transfer after a 401 is only reached when the first
                            // request was rejected as unauthorized, so the amount is posted once
                            // more in that case alone.
                            return TransferirValorEmpresa(usuario, loginHelper, id_empresa, valor, tipo_transferencia).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches a company's financial data. Like the other reads here, it is a POST whose body
        /// holds only the email.
        /// </summary>
        public async Task<string> GetEmpresaFinanceiro(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Produces {"email":...}. The company is identified solely by the path
                    // segment.
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    var url = $"{ApiHelper.apiHost}/game/getEmpresaFinanceiro/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetEmpresaFinanceiro(usuario, loginHelper, id_empresa).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches the bills a company has to pay, addressed by id_empresa in the path.
        /// </summary>
        public async Task<string> GetEmpresaContasAPagar(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    var url = $"{ApiHelper.apiHost}/game/getEmpresaContasAPagar/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            // Same single-refresh rerun as the other methods, with only the
                            // company id carried over.
                            return GetEmpresaContasAPagar(usuario, loginHelper, id_empresa).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches the amounts owed to a company, again with the company id in the path and only
        /// the email in the body.
        /// </summary>
        public async Task<string> GetEmpresaContasAReceber(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    var url = $"{ApiHelper.apiHost}/game/getEmpresaContasAReceber/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetEmpresaContasAReceber(usuario, loginHelper, id_empresa).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Pays one bill. The company goes in the path and the bill id in the body.
        /// </summary>
        public async Task<string> PagarContaEmpresa(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_conta)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // For id_conta 12 this produces {"email":...,"id_conta":12}.
                    var json = JsonConvert.SerializeObject(new { usuario.email, id_conta });

                    var url = $"{ApiHelper.apiHost}/game/pagarContaEmpresa/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            // A successful refresh resubmits the same payment request with the
                            // same bill id.
                            return PagarContaEmpresa(usuario, loginHelper, id_empresa, id_conta).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches a company's recent activity. This method alone accepts a cancellation source, so
        /// a screen can abandon the request.
        /// </summary>
        public async Task<string> GetEmpresaUltimasAtividades(System.Threading.CancellationTokenSource cts, Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                // The token only governs SendAsync below. Reading the body afterwards cannot be
                // cancelled.
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    var url = $"{ApiHelper.apiHost}/game/getEmpresaUltimasAtividades/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        // Cancelling throws TaskCanceledException, which the catch turns into the
                        // error string. A null cts throws NullReferenceException at cts.Token and
                        // ends the same way.
                        var response = await WC.SendAsync(req, cts.Token);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            // The same source is passed on. If it was cancelled in the meantime,
                            // the rerun's SendAsync fails at once and returns the error string.
                            return GetEmpresaUltimasAtividades(cts, usuario, loginHelper, id_empresa).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
            
        }

        /// <summary>
        /// Fetches feedback for one visit of a company. The path holds the company id followed by
        /// the visit id.
        /// </summary>
        public async Task<string> GetEmpresaFeedbacksVisita(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_visita)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email});

                    // For company 5 and visit 9 the URL ends in
                    // /game/getEmpresaFeedbacksVisita/5/9.
                    var url = $"{ApiHelper.apiHost}/game/getEmpresaFeedbacksVisita/{id_empresa}/{id_visita}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetEmpresaFeedbacksVisita(usuario, loginHelper, id_empresa, id_visita).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }


        /// <summary>
        /// Lists the character's mailbox. No id is needed, because the account is identified by the
        /// email in the body and by the bearer token.
        /// </summary>
        public async Task<string> GetPersonagemEmails(Usuario usuario, LoginHelper loginHelper)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    // The path ends with a slash and has no segment after it.
                    var url = $"{ApiHelper.apiHost}/game/getPersonagemEmails/";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetPersonagemEmails(usuario, loginHelper).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches one message by id_email.
        /// </summary>
        public async Task<string> GetPersonagemEmail(Usuario usuario, LoginHelper loginHelper, int id_email)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // The body's email comes from usuario, while id_email appears only in the
                    // path.
                    var json = JsonConvert.SerializeObject(new { usuario.email});

                    var url = $"{ApiHelper.apiHost}/game/getPersonagemEmail/{id_email}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetPersonagemEmail(usuario, loginHelper, id_email).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches a sales report delivered as a message. The three values form the path in the
        /// order message, company, round.
        /// </summary>
        public async Task<string> GetEmailRelatorioVenda(Usuario usuario, LoginHelper loginHelper, int id_email, int id_empresa, int rodada)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    // For id_email 3, id_empresa 5 and rodada 2 the URL ends in
                    // /game/getEmailRelatorioVenda/3/5/2.
                    var url = $"{ApiHelper.apiHost}/game/getEmailRelatorioVenda/{id_email}/{id_empresa}/{rodada}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetEmailRelatorioVenda(usuario, loginHelper, id_email, id_empresa, rodada).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Lists a company's latest sales reports.
        /// </summary>
        public async Task<string> GetEmpresaUltimosRelatorios(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    // The endpoint is getEmpresaUltimosRelatoriosVenda, which is longer than this
                    // method's name.
                    var url = $"{ApiHelper.apiHost}/game/getEmpresaUltimosRelatoriosVenda/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetEmpresaUltimosRelatorios(usuario, loginHelper, id_empresa).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches a single sales report by its own id alone. No company id is sent.
        /// </summary>
        public async Task<string> GetEmpresaRelatorioVenda(Usuario usuario, LoginHelper loginHelper, int id_relatorio)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    var url = $"{ApiHelper.apiHost}/game/getEmpresaRelatorioVenda/{id_relatorio}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetEmpresaRelatorioVenda(usuario, loginHelper, id_relatorio).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }


        /// <summary>
        /// Lists a company's employees, with the company id in the path.
        /// </summary>
        public async Task<string> GetEmpresaFuncionarios(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    var url = $"{ApiHelper.apiHost}/game/getEmpresaFuncionarios/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetEmpresaFuncionarios(usuario, loginHelper, id_empresa).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Lists the job roles defined for a company.
        /// </summary>
        public async Task<string> GetEmpresaCargos(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    var url = $"{ApiHelper.apiHost}/game/getEmpresaCargos/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            return GetEmpresaCargos(usuario, loginHelper, id_empresa).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Searches the job offers available to a company. Despite being a search, it sends no
        /// filter values, only the email in the body.
        /// </summary>
        public async Task<string> SearchOfertasFuncionarios(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    var json = JsonConvert.SerializeObject(new { usuario.email });

                    var url = $"{ApiHelper.apiHost}/game/searchOfertasFuncionarios/{id_empresa}";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(json);

                        var response = await WC.SendAsync(req);

                        if (response.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken(usuario, loginHelper))
                        {
                            // The rerun keeps the same company id, and the result is again
                            // whatever string that call produces.
                            return SearchOfertasFuncionarios(usuario, loginHelper, id_empresa).Result;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        
    }
}
