/*
 * Picks an on-screen prompt texture for an input action, based on the joystick that player 0 used
 * last. The controller's type is found by its hardware GUID, and defaultController is used when
 * the GUID is unknown. getPromptTexture first tries each element Rewired maps to the action, then
 * the textures listed by action and altAction names. All lookup tables are built lazily from the
 * serialized lists on the first query, so later edits to those lists are not seen. Both public
 * methods return null when no joystick is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class ControllerPrompts : MonoBehaviour {
    [Serializable]
    public class ControllerType
    {
        public string name;
        public string GUID;
        public List<Element> elements;

        /// <summary>
        /// Element names are matched case-sensitively, while both action tables ignore case.
        /// </summary>
        private Dictionary<string, Texture> texturesByName;
        private Dictionary<string, Texture> texturesByAction;
        private Dictionary<string, Texture> texturesByAltAction;

        [Serializable]
        public class Element
        {
            public string elementIdentifierName;
            public string action;
            public string altAction;
            public Texture texture;
        }

        private void buildLookup()
        {
            this.texturesByName = new Dictionary<string, Texture>();
            for (int i = 0; i < this.elements.Count; i++)
            {
                Element element = this.elements[i];
                // Assigning through the indexer means a repeated name keeps the last element's
                // texture instead of throwing.
                this.texturesByName[element.elementIdentifierName] = element.texture;
            }

            this.texturesByAction = new Dictionary<string, Texture>(StringComparer.InvariantCultureIgnoreCase);
            for (int i = 0; i < this.elements.Count; i++)
            {
                Element element = this.elements[i];
                // Elements without an action are left out of the action table.
                if (element.action != null && element.action != string.Empty)
                {
                    this.texturesByAction[element.action] = element.texture;
                }
            }

            this.texturesByAltAction = new Dictionary<string, Texture>(StringComparer.InvariantCultureIgnoreCase);
            for (int i = 0; i < this.elements.Count; i++)
            {
                Element element = this.elements[i];
                if (element.altAction != null && element.altAction != string.Empty)
                {
                    this.texturesByAltAction[element.altAction] = element.texture;
                }
            }
        }

        public Texture getTexture(string elementIdentifierName)
        {
            if (this.texturesByName == null)
            {
                this.buildLookup();
            }
            if (this.texturesByName.ContainsKey(elementIdentifierName))
            {
                return this.texturesByName[elementIdentifierName];
            }
            return null;
        }

        public Texture getTextureFromAction(string action)
        {
            // buildLookup fills all three tables at once, so checking one table covers the
            // alternate table too.
            if (this.texturesByAction == null)
            {
                this.buildLookup();
            }
            if (this.texturesByAction.ContainsKey(action))
            {
                return this.texturesByAction[action];
            }
            // The alternate name is consulted only when no element lists the action as its primary
            // action.
            if (this.texturesByAltAction.ContainsKey(action))
            {
                return this.texturesByAltAction[action];
            }
            return null;
        }
    }

    public ControllerType defaultController;
    public List<ControllerType> controllerTypes;
    /// <summary>
    /// Built on first use from controllerTypes, keyed by the parsed GUID string.
    /// </summary>
    private Dictionary<Guid, ControllerType> controllerTypesByGUID;

    private ControllerType getControllerType(Player player, Joystick controller)
    {
        if (this.controllerTypesByGUID == null)
        {
            this.buildLookup();
        }
        Guid guid = controller.hardwareTypeGuid;
        if (this.controllerTypesByGUID.ContainsKey(guid))
        {
            return this.controllerTypesByGUID[guid];
        }
        return this.defaultController;
    }

    public Texture getPromptTexture(string action)
    {
        Player player = ReInput.players.GetPlayer(0);
        // The `as` cast yields null when no joystick is returned, and the method then returns
        // null.
        Joystick lastController = player.controllers.GetLastActiveController(Rewired.ControllerType.Joystick) as Joystick;
        if (lastController != null)
        {

            ControllerType type = this.getControllerType(player, lastController);
            List<ActionElementMap> map = new List<ActionElementMap>();
            player.controllers.maps.GetElementMapsWithAction(lastController, action, true, map);
            // The first mapped element that has a texture wins, in the order Rewired returns the
            // maps.
            foreach (ActionElementMap actionMap in map)
            {
                Texture tex = type.getTexture(actionMap.elementIdentifierName);
                if (tex != null)
                {
                    return tex;
                }
            }
            // No mapped element has a texture, so fall back to textures named after the action.
            return type.getTextureFromAction(action);
        }
        return null;
    }

    public Texture getPromptTextureDirect(string elementIdentifierName)
    {
        Player player = ReInput.players.GetPlayer(0);
        Joystick lastController = player.controllers.GetLastActiveController(Rewired.ControllerType.Joystick) as Joystick;
        if (lastController != null)
        {
            ControllerType type = this.getControllerType(player, lastController);
            return type.getTexture(elementIdentifierName);
        }
        return null;
    }

    private void buildLookup()
    {
        this.controllerTypesByGUID = new Dictionary<Guid, ControllerType>();
        for (int i = 0; i < this.controllerTypes.Count; i++)
        {
            ControllerType controller = this.controllerTypes[i];
            // new Guid throws on a malformed string, and Dictionary.Add throws if two entries
            // share a GUID.
            this.controllerTypesByGUID.Add(new Guid(controller.GUID), controller);
        }
    }
}
