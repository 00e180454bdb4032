using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UITemplateUsageCustom
{
    /// <summary>
    /// Base des pages qui listent des noeuds : leur ordre (par nom), leurs paquets (par type d'activité, content.type),
    /// leur filtre, et la création de leurs éléments avec le gabarit d'élément de chaque noeud (behaviour.menu_item) ;
    /// un clic sur un élément ouvre son noeud.
    /// </summary>
    public abstract class BaseListBehavior : MonoBehaviour
    {
        /// <summary>La clé du contenu qui range un noeud dans un paquet.</summary>
        protected const string cPackKey = "type";
        /// <summary>Le paquet des noeuds sans valeur de paquet.</summary>
        protected const string cNoPack = "nopack";

        /// <summary>
        /// Les noeuds de pParent pNodes, par ordre alphabétique de leur nom.
        /// </summary>
        protected List<DataNode> SortNodes(List<DataNode> pNodes, DataNode pParent)
        {
            return pNodes.OrderBy(pNode => pNode.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        /// <summary>
        /// Les noeuds par paquet, dans leur ordre : un paquet par valeur de content.type, cNoPack pour ceux qui n'en ont pas.
        /// </summary>
        protected Dictionary<string, List<DataNode>> PackNodes(List<DataNode> pNodes, DataNode pParent)
        {
            Dictionary<string, List<DataNode>> lPacks = new Dictionary<string, List<DataNode>>();
            foreach (DataNode lNode in pNodes)
            {
                string lPack = lNode.ContentNode[cPackKey];
                lPack = string.IsNullOrEmpty(lPack) ? cNoPack : lPack;
                if (!lPacks.ContainsKey(lPack))
                {
                    lPacks.Add(lPack, new List<DataNode>());
                }
                lPacks[lPack].Add(lNode);
            }
            return lPacks;
        }

        /// <summary>
        /// La valeur de content.type des noeuds du paquet pPackKey (vide pour cNoPack).
        /// </summary>
        protected string GetValuePack(string pPackKey)
        {
            return pPackKey == cNoPack ? "" : pPackKey;
        }

        /// <summary>
        /// Les noeuds que la liste montre.
        /// </summary>
        protected abstract List<DataNode> FilterNodes(List<DataNode> pNodes);

        /// <summary>
        /// L'élément de pNode dans pParent, avec le gabarit pOverrideTemplate (sinon celui du noeud) et le style pStyle
        /// (sinon celui du noeud) ; null pour un noeud sans élément.
        /// </summary>
        protected IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode, Transform pParent, string pOverrideTemplate, Style pStyle)
        {
            string lTemplate = string.IsNullOrEmpty(pOverrideTemplate) ? pNode.Behaviour.MenuItemTemplate : pOverrideTemplate;
            if (lTemplate == SimpleListMenu.cNoMenuItem)
            {
                return null;
            }
            return BaseApplication.GetInstance().MenuMgr.CreateFirstMenu(pNode, pParent, lTemplate, pStyle ?? pNode.Behaviour.MainStyle);
        }
    }
}
