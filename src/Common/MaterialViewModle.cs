/*
 * Loads material categories and materials from welmetix.Api.RequestApi into observable collections
 * for binding. The constructor starts the category request and then the materials request; each
 * method returns to the constructor at its first await, so the collections start empty and fill
 * when the responses arrive. Categories go to materialTpye with the first one marked selected, and
 * materials are sorted into materialList1, materialList7, materialList10 or materialList29 by
 * their cateid.
 */
using welmetix.Models;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace welmetix.Common
{
    public class MaterialViewModle
    {
        /// <summary>
        /// 素材分类
        /// </summary>
        public ObservableCollection<MaterialTypeModel> materialTpye { get; set; } = new ObservableCollection<MaterialTypeModel>();

        /// <summary>
        /// 素材列表
        /// </summary>
        public ObservableCollection<MaterialModel> materialList { get; set; } = new ObservableCollection<MaterialModel>();
        /// <summary>
        /// 素材列表1
        /// </summary>
        public ObservableCollection<MaterialModel> materialList1 { get; set; } = new ObservableCollection<MaterialModel>();
        /// <summary>
        /// 素材列表7
        /// </summary>
        public ObservableCollection<MaterialModel> materialList7 { get; set; } = new ObservableCollection<MaterialModel>();
        /// <summary>
        /// 素材列表10
        /// </summary>
        public ObservableCollection<MaterialModel> materialList10 { get; set; } = new ObservableCollection<MaterialModel>();
        /// <summary>
        /// 素材列表29
        /// </summary>
        public ObservableCollection<MaterialModel> materialList29 { get; set; } = new ObservableCollection<MaterialModel>();
        /// <summary>
        /// 素材url
        /// </summary>
        public ObservableCollection<MaterialModel> materialUrl { get; set; } = new ObservableCollection<MaterialModel>();

        /// <summary>
        /// Construction does not wait for any data; bind to the collections and let
        /// ObservableCollection change events update the view as items are added.
        /// </summary>
        public MaterialViewModle()
        {
            initMaterialTpye();
            initMaterialList();
            initMaterialUrl();
        }

        /// <summary>
        /// 分类列表
        /// </summary>
        private async void initMaterialTpye()
        {
            // The result must contain a "ppts" array; a null result or a missing key throws here
            // after the await, and async void gives that exception no route back to the caller.
            JObject ret = await welmetix.Api.RequestApi.getOfficeSampleType();
            JArray ppts = (JArray)ret["ppts"];
            // i only marks position: the first category, index 0, is created selected, so three
            // categories arrive as true, false, false.
            int i = 0;
            foreach (JToken token in ppts)
            {
                bool isSelected = false;
                if (i == 0)
                {
                    isSelected = true;
                }
                else
                {
                    isSelected = false;
                }
                // Each listed key must exist on every token; a missing key makes the indexer
                // return null and ToString throws, leaving the categories added so far in place.
                materialTpye.Add(new MaterialTypeModel(token["id"].ToString(), token["cateid"].ToString(), token["catename"].ToString(),
                    token["iconurl"].ToString(), token["orderid"].ToString(), token["filetype"].ToString(), isSelected));
                i++;
            }
        }

        /// <summary>
        /// 列表
        /// </summary>
        private async void initMaterialList()
        {
            // Runs independently of the category load; the lists fill whenever this response
            // arrives.
            JObject ret = await welmetix.Api.RequestApi.getOfficeSamples();
            JArray ppts = (JArray)ret["ppts"];

            foreach (JToken token in ppts)
            {
                // cateid is compared as text, so "1" matches case "1" but "01" matches nothing.
                string cateid = token["cateid"].ToString();
                // Only cateid 1, 7, 10 and 29 have a target list; items in any other category
                // match no case and are dropped.
                switch (cateid)
                {
                    case "1":
                        // Thirteen fields are copied as strings in constructor order, each
                        // required in the same way as the category keys.
                        materialList1.Add(new MaterialModel(token["id"].ToString(), token["resourceid"].ToString(), token["filetitle"].ToString(), token["coverurl"].ToString(), token["extension"].ToString(),
                            token["fileize"].ToString(), token["cateid"].ToString(), token["pagesize"].ToString(), token["foldname"].ToString(),
                            token["prefilesize"].ToString(), token["filedesc"].ToString(), token["filename"].ToString(), token["row_number"].ToString()));
                        break;
                    case "7":
                        materialList7.Add(new MaterialModel(token["id"].ToString(), token["resourceid"].ToString(), token["filetitle"].ToString(), token["coverurl"].ToString(), token["extension"].ToString(),
                            token["fileize"].ToString(), token["cateid"].ToString(), token["pagesize"].ToString(), token["foldname"].ToString(),
                            token["prefilesize"].ToString(), token["filedesc"].ToString(), token["filename"].ToString(), token["row_number"].ToString()));
                        break;
                    case "10":
                        materialList10.Add(new MaterialModel(token["id"].ToString(), token["resourceid"].ToString(), token["filetitle"].ToString(), token["coverurl"].ToString(), token["extension"].ToString(),
                            token["fileize"].ToString(), token["cateid"].ToString(), token["pagesize"].ToString(), token["foldname"].ToString(),
                            token["prefilesize"].ToString(), token["filedesc"].ToString(), token["filename"].ToString(), token["row_number"].ToString()));
                        break;
                    case "29":
                        materialList29.Add(new MaterialModel(token["id"].ToString(), token["resourceid"].ToString(), token["filetitle"].ToString(), token["coverurl"].ToString(), token["extension"].ToString(),
                            token["fileize"].ToString(), token["cateid"].ToString(), token["pagesize"].ToString(), token["foldname"].ToString(),
                            token["prefilesize"].ToString(), token["filedesc"].ToString(), token["filename"].ToString(), token["row_number"].ToString()));
                        break;
                }
            }
        }

        private async void initMaterialUrl()
        {
        }
    }
}
