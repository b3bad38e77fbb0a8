/*
 * Adds inventory, cosmetics and character-retirement calls to GameApi. Each is a
 * Bearer-authenticated POST to a "/game/..." route that returns the server's raw body as a string.
 * Because these methods belong to GameApi, on a 401 they call its TryRefreshToken directly and
 * then run again with the same arguments. A failed refresh yields a string whose retorno is
 * "unauthorized", and any exception yields one whose retorno is "error".
 */
using PriteMex.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using PriteMex.Models;
using System.Threading.Tasks;
using Java.Util;



namespace PriteMex.Api
{
    partial class GameApi
    {
        /// <summary>
        /// Sends the whole itens list in one request; Newtonsoft writes each InventarioItem from
        /// its public members into a JSON array. id_personagem and id_empresa are optional, and
        /// when left null they are written as JSON null, so the body always has both keys. Example:
        /// passing only id_empresa = 5 gives "id_personagem": null, "id_empresa": 5.
        /// </summary>
        public async Task<string> UpdateInventarioItens(Usuario usuario, LoginHelper loginHelper, List<InventarioItem> itens, int? id_personagem = null, int? id_empresa = null)
        {
            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(
                            new
                            {
                                email = usuario.email,
                                itens = itens,
                                id_personagem = id_personagem,
                                id_empresa = id_empresa
                            }
                        );


                    // No id is placed in the path. The route ends in a slash, and everything that
                    // selects the target travels in the body.
                    string URL = ApiHelper.apiHost + "/game/updateInventarioItens/";


                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry resends the same list and both optional ids, so the
                                // repeated request is identical apart from its access token.
                                return UpdateInventarioItens(usuario, loginHelper, itens, id_personagem, id_empresa).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Removes one inventory entry: its id goes in the path and the body carries only the
        /// email. Example: id_inventario_item = 31 posts to ".../game/removeInventarioItem/31".
        /// </summary>
        public async Task<string> RemoveInventarioItem(Usuario usuario, LoginHelper loginHelper, int id_inventario_item)
        {
            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(
                            new
                            {
                                email = usuario.email,
                            }
                        );


                    string URL = ApiHelper.apiHost + "/game/removeInventarioItem/" + id_inventario_item;


                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return RemoveInventarioItem(usuario, loginHelper, id_inventario_item).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches the cosmetics of one type. id_tipo_cosmetico is the only selector and is
        /// appended to the path.
        /// </summary>
        public async Task<string> GetCosmeticosByType(Usuario usuario, LoginHelper loginHelper, int id_tipo_cosmetico)
        {
            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(
                            new
                            {
                                email = usuario.email,
                            }
                        );


                    string URL = ApiHelper.apiHost + "/game/getCosmeticosByType/" + id_tipo_cosmetico;


                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetCosmeticosByType(usuario, loginHelper, id_tipo_cosmetico).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Sends aceite with the email and puts no id in the path, so the request names no
        /// character, only the user and the aceite value.
        /// </summary>
        public async Task<string> AposentarPersonagem(Usuario usuario, LoginHelper loginHelper, int aceite)
        {
            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(
                            new
                            {
                                email = usuario.email,
                                aceite = aceite
                            }
                        );


                    string URL = ApiHelper.apiHost + "/game/aposentarPersonagem";


                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return AposentarPersonagem(usuario, loginHelper, aceite).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including a null usuario or a failure inside the retried call, is
                // reported only as the "error" string.
                return "{retorno:\"error\"}";
            }
        }
    }
}
