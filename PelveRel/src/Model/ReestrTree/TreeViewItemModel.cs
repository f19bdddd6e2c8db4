/*
 * Holds one tree node with two type values and a list of child nodes of the same model, so nodes
 * can nest to any depth.
 */
using System.Collections.Generic;
using PelveRel.Utils;

namespace PelveRel.Model.ReestrTree
{
    public class TreeViewItemModel : TreeViewItemBaseModel
    {
        [StopNotify, Cancel]
        public int Type
        {
            get;
            set;
        }

        [StopNotify, Cancel]
        public TypeInReestrTree TypeInTree
        {
            get;   
            set;
        }

        /// <summary>
        /// No list is created here, so Contents stays null until it is assigned.
        /// </summary>
        [StopNotify, Cancel]
        public List<TreeViewItemModel> Contents
        {
            get;
            set;
        }
    }
}
