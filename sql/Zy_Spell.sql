-- Zy_Spell: first letter of the pinyin (Py_First) and of the zhuyin (Zy_First) of each
-- Chinese character (Chn_Name), read by clsCommon.GetZyCode.
CREATE TABLE Zy_Spell (
    Chn_Name nvarchar(1) NOT NULL PRIMARY KEY,
    Py_First nvarchar(10) NULL,
    Zy_First nvarchar(10) NULL
);
