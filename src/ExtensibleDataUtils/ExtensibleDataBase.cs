/*
 * Stores typed values on Revit elements through extensible storage, under one schema per derived
 * class. A derived class supplies the GUID and name, defines fields in CreateField and must obtain
 * the schema through InitSchema, which reuses a registered schema or builds one with vendor-only
 * access. _schema is never assigned in this class, yet every read, write and clear goes through
 * it. WriteField converts units and element references before storing, ReadField reverses them,
 * and both default to meters. Writing and clearing open their own transaction only when the
 * document is not already modifiable.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SybeZa.ExtensibleDataUtils
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class ExtensibleDataBase
    {
        protected Schema _schema;
        protected Guid _schemaGuid;
        private string _schemaName;
        /// <summary>
        /// Runs only when no schema with this GUID exists yet, so changing the fields later does
        /// not alter a schema already built under the same GUID.
        /// </summary>
        protected abstract void CreateField(SchemaBuilder schemaBuilder);
        public ExtensibleDataBase(Guid schemaGuid, string schemaName)
        {
            _schemaGuid = schemaGuid;
            _schemaName = schemaName;
        }

        /// <summary>
        /// 抽取公共的 SchemaBuilder 设置
        /// </summary>
        /// <param name="schemaGuid"></param>
        /// <param name="schema"></param>
        protected void InitSchema(Guid schemaGuid, out Schema schema)
        {
            // A schema found by its GUID is returned as it is, with whatever name and fields it
            // was built with.
            schema = Schema.Lookup(schemaGuid);
            if (schema == null)
            {
                SchemaBuilder builder = new SchemaBuilder(schemaGuid);

                builder.SetSchemaName(_schemaName);
                // Vendor access lets only add-ins registered under the vendor id set next read or
                // write entities of this schema.
                builder.SetReadAccessLevel(AccessLevel.Vendor);
                builder.SetWriteAccessLevel(AccessLevel.Vendor);
                builder.SetVendorId(StringConsts.EXTENSIBLE_DATA_VENDOR_ID);
                CreateField(builder);
                schema = builder.Finish();
            }
        }

        /// <summary>
        /// 向实体中写入字段, FT比DT更快. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="elm"></param>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        /// <param name="displayUnitType"></param>
        /// <returns></returns>
        public bool WriteField<T>(Element elm, string fieldName, T value, ForgeTypeId displayUnitType = null) {
            if (elm == null)
            {
                return false;
            }

            // An element without an entity for this schema gets a new empty entity. An existing
            // entity is modified in place, so its other fields keep their values when it is set
            // back.
            Entity entity = elm.GetEntity(_schema);
            if (entity == null || !entity.IsValid())
            {
                entity = new Entity(_schema);
            }

            // A name that is not in the schema returns false before anything is read or written.
            Field field = _schema.GetField(fieldName);
            if (field == null)
            {
                return false;
            }

            // A missing unit, or the UnityTool.NullUnit marker, falls back to meters; ReadField
            // applies the same default.
            if (displayUnitType == null || displayUnitType == UnityTool.NullUnit)
            {
                displayUnitType = UnitTypeId.Meters;
            }

            // 写入前记录旧值, 用户修改扩展数据后覆盖. A double is compared as stored, in internal units:
            // read back through the display unit, 0.1 m comes back with another last digit.
            bool asStored = typeof(T) == typeof(double);
            // Example: writing 0.1 in meters stores 0.1 / 0.3048 ≈ 0.328084. Reading in feet
            // returns that stored number untouched; it matches the converted new value, so the
            // method returns false without writing. A false result therefore means either a
            // failure or an unchanged value.
            if (ReadField(elm, fieldName, out T oldValue, asStored ? UnitTypeId.Feet : displayUnitType)
                && EqualityComparer<T>.Default.Equals(oldValue, asStored ? (T)(object)UnitUtils.ConvertToInternalUnits((double)(object)value, displayUnitType) : value))
            {
                return false;
            }

            // An element value is stored by its ElementId, so the field must hold ElementId, and
            // ReadField turns it back into an element of the same document.
            if (typeof(Element).IsAssignableFrom(typeof(T)))
            {
                entity.Set(field, ((Element)(object)value).Id);
            }
            else if (typeof(IEnumerable<double>).IsAssignableFrom(typeof(T)))
            {
                throw new ApplicationException("double集合, 暂未实现");
            }
            else if (typeof(IEnumerable<XYZ>).IsAssignableFrom(typeof(T)))
            {
                throw new ApplicationException("XYZ集合, 暂未实现");
            }
            else if (typeof(T) == typeof(double))
            {
                // Doubles and XYZ components are converted from the display unit into internal
                // units, the form that ReadField converts back from.
                var itemData = UnitUtils.ConvertToInternalUnits((double)(object)value, displayUnitType);
                entity.Set(field, itemData);
            }
            else if (typeof(T) == typeof(string))
            {
                var itemData = (string)(object)value;
                entity.Set(field, itemData);
            }
            else if (typeof(T) == typeof(int))
            {
                var itemData = (int)(object)value;
                entity.Set(field, itemData);
            }
            else if (typeof(T) == typeof(bool))
            {
                var itemData = (bool)(object)value;
                entity.Set(field, itemData);
            }
            else if (typeof(T) == typeof(XYZ))
            {
                var itemData = (XYZ)(object)value;
                var itemDataReal = new XYZ(
                    UnitUtils.ConvertToInternalUnits(itemData.X, displayUnitType),
                    UnitUtils.ConvertToInternalUnits(itemData.Y, displayUnitType),
                    UnitUtils.ConvertToInternalUnits(itemData.Z, displayUnitType));
                entity.Set(field, itemDataReal);
            }
            else
            {
                throw new Exception("未实现其他类型.");
            }

            try
            {
                // A transaction is opened only when the document is not already modifiable, as
                // the clear methods do.
                bool transactionStatus = elm.Document.IsModifiable;
                using (Transaction t = new Transaction(elm.Document))
                {
                    if (!transactionStatus) t.Start("set extensible data");
                    // SetEntity writes the whole entity, replacing any earlier entity of this
                    // schema on the element.
                    elm.SetEntity(entity);
                    if (!transactionStatus) t.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 向实体中读取字段
        /// </summary>
        /// <param name="elm"></param>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        /// <param name="displayUnitType"></param>
        /// <returns></returns>
        public virtual bool ReadField<T>(Element elm, string fieldName, out T value, ForgeTypeId displayUnitType = null)
        {
            // value stays default(T) on every false return, including when an exception is caught.
            value = default(T);

            try
            {
                if (elm == null)
                {
                    return false;
                }

                Entity entity = elm.GetEntity(_schema);
                if (entity == null || !entity.IsValid())
                {
                    return false;
                }

                // The field is looked up on the entity's own schema.
                Field field = entity.Schema.GetField(fieldName);
                if (field == null)
                {
                    return false;
                }

                if (displayUnitType == null || displayUnitType == UnityTool.NullUnit)
                {
                    displayUnitType = UnitTypeId.Meters;
                }

                // Element fields are resolved through the element's own document; an id that no
                // longer resolves gives a null value with a true result.
                if (typeof(Element).IsAssignableFrom(typeof(T)))
                {
                    ElementId elementId = entity.Get<ElementId>(field);
                    value = (T)(object)elm.Document.GetElement(elementId);
                }
                else if (typeof(IEnumerable<double>).IsAssignableFrom(typeof(T)))
                {
                    throw new ApplicationException("double集合, 暂未实现");
                }
                else if (typeof(IEnumerable<XYZ>).IsAssignableFrom(typeof(T)))
                {
                    throw new ApplicationException("XYZ集合, 暂未实现");
                }
                else if (typeof(T) == typeof(double))
                {
                    // The stored internal value is converted into the display unit: 0.328084 with
                    // meters gives 0.1, while with feet it stays 0.328084, which is what
                    // WriteField compares against.
                    var temporaryValue = entity.Get<double>(field);
                    var realData = UnitUtils.ConvertFromInternalUnits(temporaryValue, displayUnitType);
                    value = (T)(object)realData;
                }
                else if (typeof(T) == typeof(string) || typeof(T) == typeof(int) || typeof(T) == typeof(bool))
                {
                    value = entity.Get<T>(field);
                }
                else if (typeof(T) == typeof(XYZ))
                {
                    var itemData = entity.Get<XYZ>(field);
                    value = (T)(object)new XYZ(
                        UnitUtils.ConvertFromInternalUnits(itemData.X, displayUnitType),
                        UnitUtils.ConvertFromInternalUnits(itemData.Y, displayUnitType),
                        UnitUtils.ConvertFromInternalUnits(itemData.Z, displayUnitType));
                }
                else
                {
                    throw new Exception("未实现其他类型.");
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 判断是否存在本类型的扩展数据
        /// </summary>
        /// <param name="elm"></param>
        /// <returns></returns>
        public bool HasExtensibleData(Element elm)
        {
            if (elm == null)
            {
                return false;
            }

            // True only when the element holds a valid entity of this schema; a null element gives
            // false.
            Entity entity = elm.GetEntity(_schema);
            if (entity.IsValid())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 移除所有该类型的扩展数据
        /// </summary>
        /// <param name="doc"></param>
        public void ClearSchema(Document doc)
        {
            // IsModifiable is true inside a caller's open transaction, and then this method starts
            // and commits nothing, so the change belongs to the caller's transaction.
            bool transactionStatus = doc.IsModifiable;
            using (Transaction transaction = new Transaction(doc))
            {
                if (!transactionStatus)
                {
                    transaction.Start("移除schema扩展数据");
                }

                // Removes the schema and every entity of it from the document, not just from one
                // element.
                doc.EraseSchemaAndAllEntities(_schema);

                if (!transactionStatus)
                {
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// 移除指定的扩展数据
        /// </summary>
        /// <param name="elm"></param>
        public bool ClearExtensibleData(Element elm)
        {
            if (elm == null)
            {
                return false;
            }

            Entity entity = elm.GetEntity(_schema);
            if (entity == null || !entity.IsValid())
            {
                return false;
            }

            // Uses the same transaction pattern as ClearSchema.
            bool transactionStatus = elm.Document.IsModifiable;
            using (Transaction transaction = new Transaction(elm.Document))
            {
                if (!transactionStatus)
                {
                    transaction.Start("移除扩展属性数据");
                }

                elm.DeleteEntity(_schema);

                if (!transactionStatus)
                {
                    transaction.Commit();
                }
            }
            // False means there was no element or nothing to delete; true follows the deletion.
            return true;
        }
    }
}
